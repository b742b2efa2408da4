/*
 * Instantiates each non-null prefab in the list on Awake, then destroys its own object.
 */
using UnityEngine;
using System.Collections.Generic;

public class InstantiateAll : MonoBehaviour
{
    public List<GameObject> prefabsToLoad = new List<GameObject>();

    private void Awake()
    {
        foreach (GameObject prefab in prefabsToLoad)
        {
            if (prefab != null)
            {
                GameObject.Instantiate(prefab);
            }
        }
        Destroy(this.gameObject);
    }
}
