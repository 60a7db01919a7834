/*
 * Exposes the particle system that BlockLine tints when spawning this effect.
 */
using UnityEngine;

public class BlockDestroyEffect : MonoBehaviour
{
    public ParticleSystem particle;
}
