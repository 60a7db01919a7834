// Stand-in for Master Audio (DarkTonic.MasterAudio): a sound played and forgotten is printed with its
// delay and volume; nothing is heard.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class MasterAudio
    {
        public static void PlaySoundAndForget(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f)
        {
            Host.Print("[audio] play " + sType + " delay " + delaySoundTime + " volume " + volumePercentage);
        }
    }
}
