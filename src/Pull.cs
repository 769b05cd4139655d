/*
 * Object pool of prefab instances. Start creates the list, fills it with pullInitialSize copies
 * and subscribes to GameController's play, save-me and game-finished events, which deactivate
 * every pooled object. Each copy gets a PullObject whose invisibility event deactivates it,
 * returning it to the pool. GetAvailableObject hands out an inactive instance or grows the pool,
 * so it needs Start to have run first.
 */
using System.Collections.Generic;
using UnityEngine;

public class Pull : MonoBehaviour {

	[SerializeField]
	private GameObject prefab;
	[SerializeField]
	private int pullInitialSize;

	private List<PullObject> pull;

    private void Start()
    {
		pull = new List<PullObject>(pullInitialSize);
		fillPull();
		GameController.Instance.OnPlayerUsedSaveMe += disabllePullObjects;
		GameController.Instance.OnPlay += disabllePullObjects;
		GameController.Instance.OnGameFinished += disabllePullObjects;
	}

    public GameObject GetAvailableObject()
	{
		// Inactive means free; this method does not change the active state of the object it
		// returns.
		PullObject p = pull.Find(obj => !obj.gameObject.activeSelf);
		return (p ?? addNewObjectInPull()).gameObject;
	}

	private void OnPullObjectBecameInvisible(PullObject pullObject)
	{
		pullObject.gameObject.SetActive(false);
	}

	private PullObject addNewObjectInPull()
	{
		PullObject p = instantiatePrefab().GetComponent<PullObject>();
		pull.Add(p);
		return p;
	}
	private void fillPull ()
	{
		for(int i = 0; i < pullInitialSize; i++)
		{
			pull.Add(instantiatePrefab().GetComponent<PullObject>());
		}
	}

	private GameObject instantiatePrefab()
	{
		GameObject obj = Instantiate(prefab.gameObject);
		// The PullObject component is added here, so the prefab itself need not carry one.
		obj.AddComponent<PullObject>();
		obj.GetComponent<PullObject>().OnObjectBecameInvisible += OnPullObjectBecameInvisible;
		return obj;
	}

	private void disabllePullObjects ()
	{
		for(int i = 0; i < pull.Count; i++)
		{
			pull[i].gameObject.SetActive(false);
		}
	}
}
