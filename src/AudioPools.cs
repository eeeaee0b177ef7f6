/*
 * Names the four audio pools; their ToString values serve as the pool keys.
 */
using UnityLib;
using UnityEngine;

public enum AudioPools
{
    SFX,
    Music,
    UI,
    Robot
}
