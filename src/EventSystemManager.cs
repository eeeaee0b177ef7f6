using UnityEngine;
using UnityEngine.EventSystems;
using UnityLib;

//A manager that currently just holds reference to one event system used throughout it's lifetime.
//Used so that we don't lose state between loading new levels
public class EventSystemManager : MonoBehaviour, IManager
{
    [SerializeField]
    private EventSystem eventSystem;

    #region MonoBehavior

    /// <summary>
    /// Falls back to a child EventSystem when none is assigned in the Inspector, and logs an error
    /// if neither exists.
    /// </summary>
    private void VerifySerializedFields()
    {
        if (eventSystem == null)
        {
            eventSystem = GetComponentInChildren<EventSystem>();
        }

        if (eventSystem == null)
        {
            Debug.LogError("Event system not found.");
        }
    }

    private void Awake()
    {
        VerifySerializedFields();
    }
    #endregion


    #region IManager
    public bool IsInitialized { get; protected set; }

    public void Initialize()
    {
        IsInitialized = true;
    }
    #endregion
}
