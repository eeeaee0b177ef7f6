/*
 * Builds one persistent set of game managers and exposes each through a static field. In play mode
 * the first instance survives scene loads, gathers DependencyObject game objects, and fills each
 * field from a child component or a new prefab instance parented under itself. Each IManager is
 * then told to Initialize, and a coroutine polls every frame until all report ready before firing
 * the initialized listeners.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityLib;
using SS;

/// <summary>
/// Awake also runs in the editor, so the isPlaying guards keep edit mode from building managers.
/// </summary>
[ExecuteInEditMode]
public class Managers : MonoBehaviour {

	/// <summary>
	/// One prefab slot per manager; VerifySerializedFields and IsInitialized read these public
	/// fields by reflection, so adding a slot raises the count IsInitialized expects.
	/// </summary>
	[Serializable]
	protected class ManagerPrefabs {
		public EventSystemManager EventSystemManager;
		public SceneManagerExtensions SceneManagerExtensions;
		public AudioSourceManager AudioSourceManager;
		public AudioClipManager AudioClipManager;
		public SS.SceneManager SceneManager;
		public ButtonControllerManager ButtonControllerManager;
		public RobotPartManager RobotPartManager;
		public RobotFileLoaderManager RobotFileLoaderManager;
		public HUDManager HUDManager;
		public PhotoFileManager PhotoFileManager;
		public LevelManager LevelManager;
		public TimeManager TimeManager;
		public ARManager ARManager;
		public SelectedRobotManager SelectedRobotManager;
		public UIManager UIManager;
		public OptionsManager OptionManager;
		public AudioActionHolderManager AudioActionHolderManager;
	};

	public static Managers Instance = null;
	
	public static EventSystemManager EventSystem;
	public static SceneManagerExtensions SceneManagerExtensions;
	public static AudioSourceManager AudioSource;
	public static AudioClipManager AudioClip;
	public static SS.SceneManager Scene;
	public static ButtonControllerManager ButtonController;
	public static RobotPartManager RobotPart;
	public static RobotFileLoaderManager RobotFileLoader;
	public static HUDManager HUD;
	public static PhotoFileManager PhotoFile;
	public static LevelManager LevelManager;
	public static TimeManager TimeManager;
	public static ARManager ARManager;
	public static SelectedRobotManager SelectedRobot;
	public static UIManager UI;
	public static OptionsManager Options;
	public static AudioActionHolderManager AudioActionHolder;
	
	/// <summary>
	/// Game objects carrying DependencyObject, gathered before any manager is created and passed to
	/// every IDependentManager.
	/// </summary>
	private GameObject[] dependencyObjects;

	[SerializeField] private ManagerPrefabs managerPrefabs;
	
	/// <summary>
	/// Every manager added during InitializeManagers, in creation order; IsInitialized compares its
	/// count to the number of prefab slots.
	/// </summary>
	private List<MonoBehaviour> instantiatedManagers;
	private Func<UnityEngine.Object, GameObject> instantiatePrefabFunc;
	
	/// <summary>
	/// Fired once per InitializeManagers, when all managers report ready; a listener added after
	/// that is not called for that round.
	/// </summary>
	private event Action initializedCallback;

	void Awake ()
	{
		// If application is not playing then script will not execute
		if(!Application.isPlaying) { return; }
		
		// If Instance is empty
		if (Instance == null)
		{
			// Set Instance
			Instance = this;

			// Do not destroy on load
			DontDestroyOnLoad(gameObject);
			
			// Missing prefabs are only logged here; InitializeManagers still runs and would reach
			// a null slot when it reads its gameObject.
			VerifySerializedFields();
			
			InitializeManagers();
		}
		else {
			SceneUtil.DestroyInEditMode(gameObject);
		}
	
	}
	
	private void CollectDependencies() {
		// FindObjectsOfType returns active loaded objects only, so a DependencyObject on an
		// inactive object is left out.
		DependencyObject[] foundDependencies = FindObjectsOfType<DependencyObject>();
		dependencyObjects = new GameObject[foundDependencies.Length];
		for (int i = 0; i < foundDependencies.Length; i++) {
			dependencyObjects[i] = foundDependencies[i].gameObject;
		}
	}
	
	private void VerifySerializedFields() {
		FieldInfo[] fieldInfo = typeof(ManagerPrefabs).GetFields();
		if (fieldInfo == null) {
			Debug.LogError("Prefab fields could not be retrieved.");
			return;
		}
		foreach (FieldInfo field in fieldInfo) {
			if (field.GetValue(managerPrefabs) == null) {
				Debug.LogError(string.Format("{0} not set.", field.Name));
			}
		}
	}

    public bool IsInitialized {
        get {
			// With 17 prefab slots, a list holding 16 managers reports false before any manager is
			// asked.
			if (instantiatedManagers == null || instantiatedManagers.Count == 0 || instantiatedManagers.Count < typeof(ManagerPrefabs).GetFields().Length) {
                return false;
            }
            foreach (MonoBehaviour manager in instantiatedManagers) {
                if (!(manager is IManager)) {
                    continue;
                }
                // Unity's == null also holds for a destroyed component, so a manager destroyed
                // after creation keeps this false.
                if (manager == null || !(manager as IManager).IsInitialized) {
                    return false;
                }
            }
            return true;
        }
    }

    private IEnumerator InitializationCoroutine() {
        // Polls once per frame end; if some IManager never reports ready, the listeners are never
        // fired.
        while (!IsInitialized) {
            yield return new WaitForEndOfFrame();
        }
        DispatchManagersInitialized();
    }


	private void InitializeManagers(Func<UnityEngine.Object, GameObject> instantiatePrefabCallback = null) {
		if(!Application.isPlaying) 
			return;
		CollectDependencies();
		if (instantiatedManagers != null && instantiatedManagers.Count > 0) {
			DestroyManagers();
		}
		instantiatedManagers = new List<MonoBehaviour>();
		instantiatePrefabFunc = instantiatePrefabCallback;

		InitializeManager(ref EventSystem, managerPrefabs.EventSystemManager.gameObject);
		InitializeManager(ref SceneManagerExtensions, managerPrefabs.SceneManagerExtensions.gameObject);
		InitializeManager(ref AudioSource, managerPrefabs.AudioSourceManager.gameObject);
		InitializeManager(ref AudioClip, managerPrefabs.AudioClipManager.gameObject);
		InitializeManager(ref Scene, managerPrefabs.SceneManager.gameObject);
		InitializeManager(ref ButtonController, managerPrefabs.ButtonControllerManager.gameObject);
		InitializeManager(ref RobotPart, managerPrefabs.RobotPartManager.gameObject);
		InitializeManager(ref RobotFileLoader, managerPrefabs.RobotFileLoaderManager.gameObject);
		InitializeManager(ref HUD, managerPrefabs.HUDManager.gameObject);
		InitializeManager(ref PhotoFile, managerPrefabs.PhotoFileManager.gameObject);
		InitializeManager(ref LevelManager, managerPrefabs.LevelManager.gameObject);
		InitializeManager(ref TimeManager, managerPrefabs.TimeManager.gameObject);
		InitializeManager(ref ARManager, managerPrefabs.ARManager.gameObject);
		InitializeManager(ref SelectedRobot, managerPrefabs.SelectedRobotManager.gameObject);
		InitializeManager(ref UI, managerPrefabs.UIManager.gameObject);
		InitializeManager(ref Options, managerPrefabs.OptionManager.gameObject);
		InitializeManager(ref AudioActionHolder, managerPrefabs.AudioActionHolderManager.gameObject);
        // use so the init check happens once all loaded up. 
		foreach (MonoBehaviour manager in instantiatedManagers) {
			if (!(manager is IManager)) {
				continue;
			}
			(manager as IManager).Initialize();
		}
        
		StartCoroutine(InitializationCoroutine());
	}
	
	/// <summary>
	/// Reuses a matching component already under this object, else instantiates the prefab; the
	/// result is stored in the ref field and recorded for IsInitialized and DestroyManagers.
	/// </summary>
	private TManager InitializeManager<TManager>(ref TManager manager, UnityEngine.Object prefab, Action initializationCallback = null) where TManager : MonoBehaviour {
		// Only an empty field is filled; one still referencing a destroyed manager compares equal
		// to null under Unity, so it is refilled too.
		if (manager == null) {
			manager = GetComponentInChildren<TManager>();
		}

		if (manager == null) {
			manager = GenerateManager<TManager>(prefab);
		}
		if (initializationCallback != null) {
			initializationCallback();
		}
		if (manager is IDependentManager) {
			(manager as IDependentManager).SetDependencies(dependencyObjects);
		}
		
		instantiatedManagers.Add(manager);
		return manager;
	}
	
	public void DestroyManagers() {
		foreach (MonoBehaviour manager in instantiatedManagers) {
			if (manager == null) {
				continue;
			}
			DestroyImmediate(manager.gameObject);
		}
		instantiatedManagers.Clear();
		instantiatedManagers.Capacity = 0;
	}
	
	public void RegisterManagersInitializedListener(Action listener) {
		initializedCallback += listener;
	}
	
	public void UnregisterManagersInitializedListener(Action listener) {
		initializedCallback -= listener;
	}
	
	private void DispatchManagersInitialized() {
		if (initializedCallback == null) {
			return;
		}
		initializedCallback();
	}
	
	private TManagerScript GenerateManager<TManagerScript>(UnityEngine.Object prefab) where TManagerScript : MonoBehaviour {
		if (instantiatePrefabFunc == null) {
			instantiatePrefabFunc = ((prefabToInstantiate) => Instantiate(prefabToInstantiate) as GameObject);
		}
		GameObject managerGo = instantiatePrefabFunc(prefab);
		// GetComponent returns null if the prefab lacks TManagerScript, and that null is stored as
		// the manager.
		TManagerScript manager = managerGo.GetComponent<TManagerScript>();
		managerGo.transform.parent = transform;
		managerGo.transform.position = Vector3.zero;
		managerGo.name = prefab.name;
		return manager;
	}
	
	/// <summary>
	/// Coroutine for callers to yield on; it finishes at the first frame end where the given
	/// manager reports ready.
	/// </summary>
	public IEnumerator WaitForManager(IManager manager) {
		while (!manager.IsInitialized) {
			yield return new WaitForEndOfFrame();
		}
	}
}
