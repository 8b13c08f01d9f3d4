/*
 * Marks a circular area that picks random points on the horizontal plane inside it. In the editor
 * it draws lines to every waypoint under the same CharacterManager that shares its group, then its
 * radius and facing in yellow.
 */
using UnityEngine;

public class Waypoint : MonoBehaviour {
    private void OnDrawGizmos() {
        CharacterManager npcManager = GetComponentInParent<CharacterManager>();
        if(npcManager != null) {
            // The search also finds this waypoint, which adds a zero-length line to itself.
            foreach(Waypoint waypoint in npcManager.transform.GetComponentsInChildren<Waypoint>()) {
                if(waypoint.m_waypointGroup == m_waypointGroup) {
                    Gizmos.DrawLine(transform.position, waypoint.transform.position);
                }
            }
        }

        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(transform.position, transform.position + transform.forward * m_radius * 2f);
        Gizmos.DrawWireSphere(transform.position, m_radius);
    }

    public string m_waypointGroup = "";
    public float m_stopAndLookChance = .35f;
    public float m_radius = 2f;

    public string GroupId => m_waypointGroup;
    public Vector3 RandomPosInWaypoint {
        get {
            // The radius shrinks by .375, so with the default 2 the points land at most 1.625 from
            // the centre.
            Vector2 pos = Random.insideUnitCircle * (m_radius - .375f);
            Vector3 waypointPos = transform.position;
            waypointPos.x += pos.x;
            // The circle's y goes to world z, so the height stays at the waypoint's own.
            waypointPos.z += pos.y;
            return waypointPos;
        }
    }  
}
