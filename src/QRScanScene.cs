/*
 * QR scan scene controller whose Start only calls the base Start.
 */
using UnityEngine;
using ZXing;
using UnityLib;
using System.Xml.Serialization;

public class QRScanScene : UnityLib.SceneViewController
{
	protected override void Start ()
	{
		base.Start();
	}
}
