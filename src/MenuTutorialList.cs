using System.Collections.Generic;
using UnityEngine;

// The entries a MenuTutorial plays in order, the action run after the last one, and whether it starts by itself.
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
