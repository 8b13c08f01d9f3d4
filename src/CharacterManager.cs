/*
 * Spawns police and victims at child Spawner points and answers waypoint queries through a scene
 * singleton. Awake gathers spawners, waypoints and their distinct group ids; Update counts down
 * two timers and spawns while the player is alive. The police clock runs only while the player
 * holds cash, and victim injuries shorten it. Registered victims count toward a cap on victim
 * spawning.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterManager : MonoBehaviour
{
    public static CharacterManager Instance { get { return s_instance; } }

    private void Awake()
    {
        s_instance = this;
        m_spawners = GetComponentsInChildren<Spawner>();
        m_waypoints = GetComponentsInChildren<Waypoint>();
        
        foreach (var wp in m_waypoints)
            if (!m_waypointGroupIds.Contains(wp.GroupId))
                m_waypointGroupIds.Add(wp.GroupId);

        m_nextPoliceSpawnTimer = m_policeInitialResponseTime;
        m_nextVictimSpawnTimer = m_victimSpawnInterval;
    }

    private void Update()
    {
        // With default values the first police car arrives after 30 seconds of holding cash, then
        // one every 10 seconds.
        if (GameManager.Instance.Cash > 0)
            m_nextPoliceSpawnTimer -= Time.deltaTime;

        m_nextVictimSpawnTimer -= Time.deltaTime;

        if (!GameManager.Instance.PlayerBike.IsDead)
        {
            if (m_nextPoliceSpawnTimer <= 0f)
            {
                m_nextPoliceSpawnTimer = m_policeSpawnInterval;
                // Each queued injury halves one following interval, 10 down to 5 seconds.
                if (m_injured > 0)
                {
                    m_injured--;
                    m_nextPoliceSpawnTimer *= 0.5f;
                }

                SpawnPolice();
                AudioManager.Instance.PlayOneShot("copspawn");

                // The HUD is told only when the first police car appears.
                if (m_policeCount == 0)
                    HUD.Instance.PoliceArrived();

                ++m_policeCount;
            }

            // At the cap of 15 the timer keeps running below zero, so a victim spawns on the first
            // frame a slot frees.
            if (m_nextVictimSpawnTimer <= 0f && m_activeVictims.Count < m_targetVictimCount)
            {
                SpawnVictim();
                m_nextVictimSpawnTimer = m_victimSpawnInterval;
            }
        }
    }

    public void VictimInjured()
    {
        // With 8 seconds left and a 10 second interval the wait drops to 3; with 5 or less left
        // the injury is queued to halve a later interval instead.
        if (m_nextPoliceSpawnTimer > m_policeSpawnInterval * 0.5f)
            m_nextPoliceSpawnTimer -= m_policeSpawnInterval * 0.5f;
        else
            m_injured++;
    }

    void SpawnPolice()
    {
        var go = Instantiate(m_policePrefab);
        // The integer Random.Range excludes its upper bound, so any spawner can be picked; at
        // least one spawner must exist.
        var spawner = m_spawners[Random.Range(0, m_spawners.Length)];
        go.transform.position = spawner.transform.position;
        go.transform.rotation = spawner.transform.rotation;
        go.GetComponent<Police>().Spawn(spawner);
    }

    void SpawnVictim()
    {
        var go = Instantiate(m_victimPrefab);
        var spawner = m_spawners[Random.Range(0, m_spawners.Length)];
        go.transform.position = spawner.transform.position;
        go.transform.rotation = spawner.transform.rotation;
        go.GetComponent<Victim>().Spawn(spawner);
    }

    public Waypoint GetClosestWaypoint(Vector3 pos)
    {
        Waypoint closest = null;
        float minDist = float.MaxValue;
        foreach (var waypoint in m_waypoints)
        {
            var d = (waypoint.transform.position - pos);
            if (d.magnitude < minDist)
            {
                minDist = d.magnitude;
                closest = waypoint;
            }
        }

        return closest;
    }

    public Spawner GetClosestDespawner(Vector3 pos)
    {
        Spawner closest = null;
        float minDist = float.MaxValue;
        foreach (var spawner in m_spawners)
        {
            // Distance is measured to the point m_spawnDist ahead of each spawner, not to the
            // spawner itself.
            var d = (spawner.transform.position + spawner.transform.forward * spawner.m_spawnDist - pos);
            if (d.magnitude < minDist)
            {
                minDist = d.magnitude;
                closest = spawner;
            }
        }

        return closest;
    }

    public Waypoint GetRandomWaypointInGroup(string groupId)
    {
        var candidates = new List<Waypoint>();
        foreach (var waypoint in m_waypoints)
            if (waypoint.GroupId == groupId)
                candidates.Add(waypoint);

        // At least one waypoint must carry the group id; an empty candidate list makes the indexer
        // throw.
        return candidates[Random.Range(0, candidates.Count)];
    }

    public Waypoint GetWaypointInOtherGroup(Waypoint current)
    {
        // Returns the nearest waypoint with a different group id, or null when every waypoint
        // shares the current group.
        Waypoint closest = null;
        float minDist = float.MaxValue;
        foreach (var waypoint in m_waypoints)
        {
            var d = (waypoint.transform.position - current.transform.position);
            if (d.magnitude < minDist && waypoint.GroupId != current.GroupId)
            {
                minDist = d.magnitude;
                closest = waypoint;
            }
        }

        return closest;
    }

    public void RegisterVictim(Victim v)
    {
        // Duplicates are ignored, so the count used for the spawn cap is of distinct victims.
        if (!m_activeVictims.Contains(v))
            m_activeVictims.Add(v);
    }

    public void UnregisterVictim(Victim v)
    {
        if (m_activeVictims.Contains(v))
            m_activeVictims.Remove(v);
    }

    public float m_policeInitialResponseTime = 30f;
    public float m_policeSpawnInterval = 10f;
    public GameObject m_policePrefab;
    public int m_targetVictimCount = 15;
    public float m_victimSpawnInterval = 10f;
    public GameObject m_victimPrefab;

    List<string> m_waypointGroupIds = new List<string>();
    List<Victim> m_activeVictims = new List<Victim>();
    static CharacterManager s_instance;
    Spawner[] m_spawners;
    Waypoint[] m_waypoints;
    float m_nextPoliceSpawnTimer;
    float m_nextVictimSpawnTimer;
    int m_policeCount;
    int m_injured;
}
