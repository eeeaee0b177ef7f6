/*
 * Holds a tutorial's entries, the action to run after them and whether it starts by itself. The
 * TutorialList getter returns the list itself, so callers can change its contents.
 */
using System.Collections.Generic;
using UnityEngine;

public class MenuTutorialList : MonoBehaviour
{
    [SerializeField] private List<MenuTutorialEntry> mTutorialList = new List<MenuTutorialEntry>();
    [SerializeField] private BaseActionHolder mFinalAction;
    [SerializeField] private bool mStartAutomatically = false;

    public List<MenuTutorialEntry> TutorialList
    {
        get { return mTutorialList; }
    }

    public BaseActionHolder FinalAction
    {
        get { return mFinalAction; }
    }

    public bool StartAutomatically
    {
        get { return mStartAutomatically; }
    }
}
