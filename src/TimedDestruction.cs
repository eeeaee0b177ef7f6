/*
 * Destroys its GameObject once cooldownLength seconds have passed after spawnTime, if the cooldown
 * is positive, or as soon as it is disabled.
 */
using UnityEngine;
public class TimedDestruction : MonoBehaviour
{
    public float spawnTime;
    public float cooldownLength = 0.5f;
    public void Awake()
    {
        spawnTime = Time.time;
        useGUILayout = false;
    }

    public void Update()
    {
        if (cooldownLength > 0f && Time.time > spawnTime + cooldownLength)
            Destroy(gameObject);
    }

    private void OnDisable()
    {
        Destroy(gameObject);
    }
}
