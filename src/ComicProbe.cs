/*
 * Starts its MenuTutorial only when it is not already running. The flag is set before starting and
 * cleared in the tutorial's completion callback, just before onFinished runs, and onFinished may
 * be null.
 */
using System;
using UnityEngine;

public class ComicProbe : MonoBehaviour
{
    [SerializeField] private MenuTutorial mComic;

    private bool mIsPlaying = false;

    // Returns false when the comic is already playing.
    public bool StartComic(Action onFinished)
    {
        if (mIsPlaying)
        {
            return false;
        }
        mIsPlaying = true;
        mComic.StartTutorial(() =>
        {
            mIsPlaying = false;
            if (onFinished != null)
            {
                onFinished();
            }
        });
        return true;
    }
}
