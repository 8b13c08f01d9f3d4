/*
 * Spawn registers the pedestrian with CharacterManager, puts it at a doorway's front point and
 * targets the nearest waypoint. Each Update moves it towards m_targetPos, walking, or running once
 * robbed, and picks the next target on arrival. Rob sends it running to the nearest doorway, where
 * it goes in and is destroyed. Ragdoll stops it for good.
 */
using UnityEngine;

/// <summary>
/// A pedestrian with something worth snatching. It walks between the waypoints of its group,
/// now and then crossing to another group, until it is robbed or knocked down.
/// </summary>
public class Victim : MonoBehaviour
{
    public int m_lootValue;
    public string m_lootDesc;
    public GameObject m_lootItem;

    const float c_walkSpeed = 1.5f;
    const float c_runSpeed = 4f;
    const float c_crossChance = 0.2f;
    const float c_lookTime = 2f;

    Waypoint m_waypoint;
    Spawner m_despawner;
    Vector3 m_targetPos;
    float m_lookTimer;
    bool m_robbed;
    bool m_enteringDoor;
    bool m_knockedDown;

    public bool IsRobbable { get { return !m_robbed && !m_knockedDown; } }
    public int LootValue { get { return m_lootValue; } }
    public string LootDesc { get { return m_lootDesc; } }

    public void Spawn(Spawner spawner)
    {
        CharacterManager.Instance.RegisterVictim(this);
        transform.position = spawner.FrontPos;
        m_waypoint = CharacterManager.Instance.GetClosestWaypoint(transform.position);
        m_targetPos = m_waypoint.RandomPosInWaypoint;
    }

    public GameObject Rob()
    {
        m_robbed = true;
        // Cancels any pause, so the robbed victim runs at once.
        m_lookTimer = 0f;
        m_despawner = CharacterManager.Instance.GetClosestDespawner(transform.position);
        m_targetPos = m_despawner.FrontPos;
        return m_lootItem;
    }

    public void Ragdoll(Vector3 from)
    {
        // A second knock is ignored, so the unregister and VictimInjured happen only once.
        if (m_knockedDown)
            return;

        m_knockedDown = true;
        GetComponentInChildren<RagdollLauncher>().m_requestRagdoll = true;
        CharacterManager.Instance.UnregisterVictim(this);
        CharacterManager.Instance.VictimInjured();
    }

    void Update()
    {
        if (m_knockedDown)
            return;

        if (m_lookTimer > 0f)
        {
            m_lookTimer -= Time.deltaTime;
            return;
        }

        var toTarget = m_targetPos - transform.position;
        var step = (m_robbed ? c_runSpeed : c_walkSpeed) * Time.deltaTime;
        // A target within one frame's step counts as reached: walking at 1.5 with a 0.02 s frame,
        // that step is 0.03.
        if (toTarget.magnitude > step)
        {
            transform.rotation = Quaternion.LookRotation(toTarget);
            transform.position += toTarget.normalized * step;
        }
        else if (m_robbed)
        {
            // From the despawner's front point it goes in through the doorway and is gone.
            if (m_enteringDoor)
            {
                CharacterManager.Instance.UnregisterVictim(this);
                Destroy(gameObject);
            }

            // The first arrival retargets to the doorway itself; only the arrival there
            // unregisters the victim and destroys it.
            m_enteringDoor = true;
            m_targetPos = m_despawner.transform.position;
        }
        else
        {
            // Each arrival may pause for 2 s, by the waypoint's chance, and crosses to the other
            // group one time in five.
            if (Random.value < m_waypoint.m_stopAndLookChance)
                m_lookTimer = c_lookTime;

            if (Random.value < c_crossChance)
                m_waypoint = CharacterManager.Instance.GetWaypointInOtherGroup(m_waypoint);
            else
                m_waypoint = CharacterManager.Instance.GetRandomWaypointInGroup(m_waypoint.GroupId);

            m_targetPos = m_waypoint.RandomPosInWaypoint;
        }
    }
}
