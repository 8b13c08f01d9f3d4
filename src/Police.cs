using UnityEngine;

public class Police : MonoBehaviour
{
    // A little under the bike's top speed, so a rider at full speed gets away.
    const float c_speed = 8f;

    BikeController m_target;

    public void Spawn(Spawner spawner)
    {
        m_target = GameManager.Instance.PlayerBike;
    }

    void Update()
    {
        // Reaching the bike ends the run through BikeController.OnCollisionEnter.
        if (m_target == null || m_target.IsDead)
            return;

        var toTarget = m_target.transform.position - transform.position;
        toTarget.y = 0f;
        transform.rotation = Quaternion.LookRotation(toTarget);
        transform.position += transform.forward * c_speed * Time.deltaTime;
    }
}
