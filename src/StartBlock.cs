using UnityEngine;
using UnityLib;


//Specific implementation of a LevelBlock that represents the start position

public class StartBlock : LevelBlock
{

    [SerializeField]
    private CompubotGameMaster mGameMaster;

    [SerializeField]
    private int mPlayerNum;

    [SerializeField]
    private GameObject mPlayerPrefab;
    private CompubotPlayer mPlayerObject;

    public int PlayerNum
    {
        get { return mPlayerNum; }
    }
    public CompubotPlayer PlayerObject
    {
        get { return mPlayerObject; }
    }

    protected override void Awake()
    {
        base.Awake();

        // Set the type of block this is
        mMyBlockType = BlockType.STARTBLOCK;

        if (mGameMaster == null)
        {
            // Get a default GM
            mGameMaster = FindObjectOfType<CompubotGameMaster>();
        }

        if (mGameMaster == null)
        {
            Debug.LogError("There is no Compubot Game Master in the scene, please create one");
        }

        // Instantiate a player
        // This is stored here so the prefab can be set higher up
        GameObject playerObject = SceneUtil.InstantiatePrefabAtTransform(mPlayerPrefab, mSnapToGrid.myGrid.transform, false);

        CompubotPlayer player = playerObject.GetComponent<CompubotPlayer>();

        // If the prefab lacks CompubotPlayer, mPlayerObject stays null and SpawnPlayer, ShowPlayer
        // and CompleteLevelReset will throw.
        if (player != null)
        {
            mPlayerObject = player;
        }


    }

    public void SpawnPlayer()
    {
        // Add a player to the game master, who will track the player
        // The position of the player will be the savedposition of this block
        mGameMaster.AddPlayer(mPlayerObject, mSavedPosition, mSavedRealWorldPosition, this.transform.eulerAngles);

        // The player is registered and then hidden; something else must show it.
        ShowPlayer(false);
    }

    // Update the player's saved real world position, so that it can be spawned in the right spot for AR levels
    public override void CompleteLevelReset()
    {
        base.CompleteLevelReset();
        // Runs after the base reset so the player spawns at this block's current world position.
        mPlayerObject.mSavedRealWorldPosition = transform.position;
    }

    public void ShowPlayer(bool show)
    {
        mPlayerObject.gameObject.SetActive(show);
    }


}
