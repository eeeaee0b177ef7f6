/*
 * Robot creation scene controller with no behaviour beyond its base class.
 */
using UnityEngine;

public class RobotCreationScene : UnityLib.SceneViewController {

}
