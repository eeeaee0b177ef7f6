using System.Collections.Generic;
using UnityEngine;
using UnityLib;

//holds all the audio clips 
public class AudioClipManager : MonoBehaviour, IManager
{
    //all the button presses
    [SerializeField]
    protected List<AudioClip> ButtonPressClips = new List<AudioClip>();

    //all the UI sounds we will have in the application
    [SerializeField]
    protected List<AudioClip> UIClips = new List<AudioClip>();

    //all the creature sounds we have
    [SerializeField]
    protected List<AudioClip> CreatureClips = new List<AudioClip>();

    //all the sound effects we have
    [SerializeField]
    protected List<AudioClip> SFXClips = new List<AudioClip>();

    #region IManager
    public bool IsInitialized { get; protected set; }

    /// <summary>
    /// Clips come from Inspector lists, so there is nothing to load.
    /// </summary>
    public void Initialize()
    {
        IsInitialized = true;
    }
    #endregion

    //used to get a clip with a specific name
    public AudioClip GetClip(string name)
    {
        AudioClip audioClip = null;

        // The lists are searched in this order, and the first clip with a matching name wins.
        // Duplicate names in later lists are never returned. The result is null when no list has
        // the name.
        List<List<AudioClip>> allClips = new List<List<AudioClip>>
        {
            UIClips,
            CreatureClips,
            SFXClips, 
            ButtonPressClips
        };

        foreach (var clipsList in allClips)
        {
            audioClip = clipsList.Find(c => c.name == name);

            if (audioClip != null)
            {
                return audioClip;
            }
        }

        return null;
    }

    public AudioClip GetButtonPressClip()
    {
        if(ButtonPressClips.Count == 0)
        {
            return null;
        }

        // Random.Range with int arguments excludes the maximum. For Count 3 it picks 0, 1 or 2.
        if(ButtonPressClips.Count == 1)
        {
            return ButtonPressClips[0];
        }

        int randomIndex = Random.Range(0, ButtonPressClips.Count);

        return ButtonPressClips[randomIndex];
    }

    public AudioClip GetUIClip(string name)
    {
        return UIClips.Find(c => c.name == name);
    }

    public AudioClip GetCreatureClip(string name)
    {
        return CreatureClips.Find(c => c.name == name);
    }


    public AudioClip GetSFXClip(string name)
    {
        return SFXClips.Find(c => c.name == name);
    }
}
