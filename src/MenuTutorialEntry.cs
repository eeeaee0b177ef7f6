/*
 * One step of a menu tutorial: an audio action, text, an optional image hidden on Awake until
 * shown, extra actions, and a length override used when above zero.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class MenuTutorialEntry : MonoBehaviour
{
	[SerializeField] public PlayAudioClipActionHolder audioClipActionHolder;

	[SerializeField] public string textToDisplay;
	[SerializeField] public Image optionalImage;
	
	[SerializeField] public List<BaseActionHolder> extraActionsList;

	[SerializeField] public float specifiedLength;

	void Awake()
	{
		if( optionalImage != null )
		{
			optionalImage.gameObject.SetActive(false);
		}
	}
}
