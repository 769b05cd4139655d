using System;
using UnityEngine;

/// <summary>
/// Marks a pooled object and tells its pool when the engine reports it became invisible.
/// </summary>
public class PullObject : MonoBehaviour
{
    public event Action<PullObject> OnObjectBecameInvisible = delegate { };

    private void OnBecameInvisible()
    {
        OnObjectBecameInvisible(this);
    }
}
