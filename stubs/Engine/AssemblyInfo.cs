// Lets the player (the host program) and the tests reach the engine stand-in's internals.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Player")]
[assembly: InternalsVisibleTo("Tests")]
