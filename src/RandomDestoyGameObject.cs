/*
 * Destroys its own GameObject at start with a 50 percent chance.
 */
using UnityEngine;
public class RandomDestoyGameObject : MonoBehaviour
{
    void Start()
    {
        if (Random.Range(0.0f, 1.0f) < 0.5f)
        {
            Destroy(gameObject);
        }
    }
}
