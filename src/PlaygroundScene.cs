/*
 * Playground scene controller with no behaviour beyond its base class.
 */
using UnityEngine;

public class PlaygroundScene : UnityLib.SceneViewController {

}
