/*
 * Base for components whose effect can be undone through ReverseAction.
 */
using UnityEngine;

public abstract class ReversableAction : MonoBehaviour
{
    public abstract void ReverseAction();
}
