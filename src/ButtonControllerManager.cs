/*
 * An empty manager component; Boot adds it to the Managers prefab with no setup.
 */
using UnityEngine;

public class ButtonControllerManager : MonoBehaviour
{
}
