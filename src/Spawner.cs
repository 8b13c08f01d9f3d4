using UnityEngine;

/// <summary>
/// A doorway of the street. Characters come out and go in m_spawnDist in front of it.
/// </summary>
public class Spawner : MonoBehaviour
{
    public float m_spawnDist = 1f;

    public Vector3 FrontPos { get { return transform.position + transform.forward * m_spawnDist; } }
}
