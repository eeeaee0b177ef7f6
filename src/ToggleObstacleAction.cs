/*
 * At start, tints a button renderer and its main obstacle with one named color. When executed, it
 * toggles the main obstacle and each extra obstacle.
 */
using UnityEngine;
using System.Collections.Generic;

public class ToggleObstacleAction : BaseActionHolder
{
    [SerializeField]
    private Colors.Names mColorName;

    [SerializeField]
    private Renderer mButtonRenderer;

    [SerializeField]
    private Obstacle mTargetObstacle;

    [SerializeField]
    private List<Obstacle> mExtraTargetObstacles = new List<Obstacle>();

    void Start()
    {
        if(mTargetObstacle == null)
        {
            Debug.LogError("Target Obstacle is not set, please set it");
        }

        if(mButtonRenderer != null)
        {
            // Reading material gives this renderer its own material instance, so the tint does not
            // change other objects that share the asset.
            mButtonRenderer.material.color = Colors.GetColorFromEnum(mColorName);
        }

		if(mTargetObstacle != null)
		{
			mTargetObstacle.ChangeObjectColor (Colors.GetColorFromEnum(mColorName));
		}
    }

    public override void ExecuteAction()
    {
        base.ExecuteAction();
        if (mTargetObstacle != null)
        {
            mTargetObstacle.ToggleObstacle();
        }

        foreach(Obstacle obstacle in mExtraTargetObstacles)
        {
            // An extra entry equal to the main target is logged and skipped, so that obstacle
            // toggles once, not twice.
            if(mTargetObstacle != null && obstacle == mTargetObstacle)
            {
                Debug.Log("Found duplicate obstacle to toggle, ignoring this one: " + obstacle.name);
                continue;
            }

            // Null extras are logged as errors and skipped.
            if(obstacle != null) { 
                obstacle.ToggleObstacle();
            }
            else
            {
                Debug.LogError("An Obstacle in ExtraTargetObstacles is null: " + this.name);
            }
        }
    }
}
