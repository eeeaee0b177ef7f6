using System.Collections;
using UnityEngine;

public class MoveGameObjectToTransformAction : BaseActionHolder
{
    // The object to move; this action's own GameObject when not set.
    public GameObject objectToMove;
    // Where the object goes.
    public Transform targetTransform;
    // How long the move takes, in seconds.
    public float time = 1.0f;

    public override void ExecuteAction()
    {
        base.ExecuteAction();

        StopAllCoroutines();
        StartCoroutine(MoveCoroutine(objectToMove != null ? objectToMove.transform : transform));
    }

    IEnumerator MoveCoroutine(Transform movingTransform)
    {
        Vector3 startPosition = movingTransform.position;
        float timer = 0.0f;
        while (timer < time)
        {
            movingTransform.position = Vector3.Lerp(startPosition, targetTransform.position, timer / time);
            yield return null;
            timer += Time.deltaTime;
        }
        movingTransform.position = targetTransform.position;
    }
}
