/*
 * Holds one inspector-assigned PlayAudioClipActionHolder, public for other scripts to reach.
 */
using UnityEngine;
using SA.Analytics.Google;

public class AudioActionHolderManager : MonoBehaviour
{
    [SerializeField]
    public PlayAudioClipActionHolder mCubeFallAudioAction;
}
