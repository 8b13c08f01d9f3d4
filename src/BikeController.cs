/*
 * Drives the player's bike: FixedUpdate reads WASD, raycasts for wheel contact, turns the
 * rigidbody and eases its velocity toward a signed target speed, while Update poses the meshes,
 * engine sound and snatching. Snatching raycasts diagonally ahead for a robbable Victim, takes its
 * item, flies it to the bike over a short timer, then pays the loot. Touching a Police object ends
 * the run once: it plays the game-over sound, shows the HUD screen, ragdolls the rider and saves
 * the score, after which Space reloads the scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BikeController : MonoBehaviour
{
    public float m_wheelRadius = 1f;
    public float m_maxHandlebarRot = 30f;

    public GameObject m_bikeMesh;
    public Transform m_handlebarMesh;
    public Transform m_frontWheelMesh;
	public Transform m_rearWheelMesh;
    public Transform m_transformToChase;
    public Transform m_frontWheel;
    public Transform m_rearWheel;
    public GameObject m_headlight;
    public ParticleSystem m_lootGetParticles;
    public AudioSource m_engineAudio;
    public AnimationCurve m_enginePitch;
    public AnimationCurve m_engineVol;

    const float c_steeringRate = 4f;
    const float c_steeringRotRate = 8f;
    const float c_autoCentreRate = 8f;
    const float c_maxSpeed = 9f;
    const float c_maxReverseSpeed = 5f;
    const float c_accRate = 10f;
    const float c_velocityLerpRate = 4.5f;

    Animator m_animator;
    Rigidbody m_rb;
    bool m_alive = true;
    float m_steering;
    float m_targetSpeed;
    int m_collisionLayers;
    bool m_frontWheelGrounded;
    bool m_rearWheelGrounded;
    Quaternion m_initialHandlebarRot;
    float m_wheelRot;
    Vector3 m_snatchItemSrc = Vector3.zero;
    
    /// <summary>
    /// m_speed is signed, so only forward motion above 0.35 × 9 = 3.15 units per second counts as
    /// fast.
    /// </summary>
    public bool IsMovingFast { get { return m_speed > 0.35f * c_maxSpeed; } }
    /// <summary>
    /// Reversing at the full 5 units per second gives about -0.56, and the engine curves are
    /// evaluated at that negative value.
    /// </summary>
    public float NormalizedSpeed { get { return m_speed / c_maxSpeed; } }
    float m_speed;
    public Transform TransformToChase { get { return m_transformToChase; } }
    public bool IsDead { get { return !m_alive; } }

    float m_snatchTimer;
    GameObject m_snatchItem;
    Victim m_snatchVictim;

	void Start()
	{
		m_rb = GetComponent<Rigidbody>();
        // Only the Default layer counts as ground for the wheel raycasts.
        m_collisionLayers = 1 << LayerMask.NameToLayer("Default");
        m_animator = GetComponentInChildren<Animator>();
        m_initialHandlebarRot = m_handlebarMesh.transform.localRotation;
        m_headlight.SetActive(GameManager.Instance.IsNight);
	}

    void OnCollisionEnter(Collision collision)
    {
        // Clearing m_alive here makes the game-over run once, and it also skips the victim branch
        // below for this same collision.
        if (m_alive && null != collision.gameObject.GetComponent<Police>())
        {
            AudioManager.Instance.PlayOneShot("gameover");
            m_alive = false;
            HUD.Instance.GameOver();
            GetComponentInChildren<RagdollLauncher>().m_requestRagdoll = true;
            GameManager.Instance.SaveScore();
        }

        if (m_alive)
        {
            var victim = collision.gameObject.GetComponent<Victim>();
            if (victim != null)
                victim.Ragdoll(transform.position - Vector3.up);
        }
    }

    void Update()
    {
        var bikeUpVec = GetBikeUpVec();
        var targetBikeRot = Quaternion.LookRotation(transform.forward, bikeUpVec);
        // Full steering lock of ±1 rolls the mesh by 30 degrees, against the steering sign.
        var bikeLeanRot = -m_steering * 30f;

        m_animator.SetFloat("Steer", Mathf.Clamp(m_steering * 2f, -1f, 1f));
        m_bikeMesh.transform.rotation = targetBikeRot * Quaternion.Euler(0f, 0f, bikeLeanRot);
        // Spins 300 degrees per second for each unit of signed speed, so 2700 at top speed, and
        // backward when reversing.
        m_wheelRot += m_speed * -300f * Time.deltaTime;
		m_frontWheelMesh.localRotation = Quaternion.Euler(m_wheelRot, 0f, 0f);
        m_rearWheelMesh.localRotation = Quaternion.Euler(m_wheelRot, 0f, 0f);

        if (m_alive)
            UpdateSnatching();
        else if (Input.GetKeyDown(KeyCode.Space))
        {
			AudioManager.Instance.PlayOneShot("select");
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }

        var normSpeed = NormalizedSpeed;
        m_engineAudio.pitch = m_enginePitch.Evaluate(normSpeed);
        m_engineAudio.volume = m_engineVol.Evaluate(normSpeed);
    }

    void UpdateSnatching()
    {
        // A new scan only starts once the previous snatch timer has run out.
        if (m_snatchTimer <= 0f)
        {            
            var right = Vector3.Cross(Vector3.up, transform.forward);
            var len = 2.15f;
            
            // Both rays start one unit above the bike and point half forward and one unit to each
            // side; the left one is checked first, so it wins when both sides find a victim.
            var leftVictim = SnatchRayCast(transform.position + Vector3.up, transform.forward * 0.5f - right, len);
            var rightVictim = SnatchRayCast(transform.position + Vector3.up, transform.forward * 0.5f + right, len);

            m_snatchVictim = null;
            if (leftVictim != null)
            {
                m_animator.SetTrigger("GrabLeft");
                m_snatchVictim = leftVictim;
            }
            else if (rightVictim != null)
            {
                m_animator.SetTrigger("GrabRight");
                m_snatchVictim = rightVictim;
            }

            if (m_snatchVictim)
            {
                AudioManager.Instance.PlayOneShot("snatch");
                m_snatchItem = m_snatchVictim.Rob();
                // The timer drops by 2 per second, so a snatch lasts half a second.
                m_snatchTimer = 1f;

                // Rob may give no item; the loot is still paid when the timer ends, just with
                // nothing to fly.
                if (m_snatchItem)
                {
                    m_snatchItem.transform.SetParent(null, true);
                    m_snatchItemSrc = m_snatchItem.transform.position;
                }
            }
        }
        else
        {
            m_snatchTimer -= Time.deltaTime * 2;
            // The grab layer stays at full weight until the timer falls below 0.5, then fades to
            // zero.
            m_animator.SetLayerWeight(1, Mathf.Clamp01(m_snatchTimer * 2f));

            if (m_snatchItem != null)
            {
                var dest = transform.position + Vector3.up - Vector3.forward * 0.5f;
                // Progress 1 - timer runs from 0 to 1, and the sine adds an arc that peaks 0.75
                // units high halfway.
                var p = Vector3.Lerp(m_snatchItemSrc, dest, 1f - m_snatchTimer);
                p.y += Mathf.Sin(m_snatchTimer * Mathf.PI) * 0.75f;
                m_snatchItem.transform.position = p;

                if (m_snatchTimer <= 0f)
                    m_snatchItem.SetActive(false);
            }

            // The payout happens on one frame only, since the next frame takes the scan branch;
            // m_snatchVictim still holds the robbed victim here.
            if (m_snatchTimer <= 0f)
            {
				AudioManager.Instance.PlayOneShot("loot");
                m_lootGetParticles.Play();
                var value = m_snatchVictim.LootValue;
                var desc = m_snatchVictim.LootDesc;
                GameManager.Instance.AddCash(value);
                HUD.Instance.LootPopup(value, desc);
            }
        }
    }

    Victim SnatchRayCast(Vector3 from, Vector3 dir, float dist)
    {
        Debug.DrawLine(from, from + dir * dist);
        // RaycastAll hits are not sorted by distance, so the first robbable victim in the array is
        // returned, not necessarily the nearest.
        var hits = Physics.RaycastAll(new Ray(from, dir), dist);
        foreach (var hit in hits)
        {
            var victim = hit.transform.gameObject.GetComponent<Victim>();
            if (victim != null && victim.IsRobbable)
            {
                return victim;
            }
        }

        return null;
    }

    public Vector3 GetBikeUpVec()
    {
        var bikeToWheel = transform.forward;
        // Crossing forward with world up gives a horizontal side vector, and crossing that with
        // forward gives the up vector with pitch but no roll; facing +Z this yields (-1,0,0) and
        // then (0,1,0).
        return Vector3.Cross(Vector3.Cross(bikeToWheel, Vector3.up), bikeToWheel);
    }

    void FixedUpdate()
    {
        DoGroundedCheck();

        var dt = Time.fixedDeltaTime;
        float steeringInput = 0f;
        float accInput = 0f;

        // Keys are read in order, so D overrides A and S overrides W when both are held.
        if (m_alive)
        {
            if (Input.GetKey(KeyCode.A))
                steeringInput = -1f;

            if (Input.GetKey(KeyCode.D))
                steeringInput = 1f;

            if (Input.GetKey(KeyCode.W))
                accInput = 1f;

            if (Input.GetKey(KeyCode.S))
                accInput = -1f;
        }
        
        var forwardVec = transform.forward;

        // Steering and drive apply only while at least one wheel touches ground; in the air the
        // target speed just decays.
        if (m_frontWheelGrounded || m_rearWheelGrounded)
        {
            m_steering = Mathf.Lerp(m_steering, 0f, dt * c_autoCentreRate);
            // At 50 Hz each step removes 16% of the steering and held input adds 0.16, clamped to
            // ±1.
            m_steering = Mathf.Clamp(m_steering + steeringInput * c_autoCentreRate * dt, -1f, 1f);

            // Quaternion.AxisAngle takes radians, so full lock turns the bike 4 radians per second
            // about its up vector.
            var rot = Quaternion.AxisAngle(GetBikeUpVec(), m_steering * c_steeringRate * dt) * transform.rotation;
            m_rb.MoveRotation(rot);

            var targetVelocity = m_rb.velocity;
            var forwardVelocity = Vector3.Dot(m_rb.velocity, forwardVec) * forwardVec;
            targetVelocity.x = forwardVelocity.x;
            // Keeps only the horizontal part along the bike's facing, dropping sideways slip,
            // while the vertical velocity stays as it is.
            targetVelocity.z = forwardVelocity.z;

            var speed = new Vector2(targetVelocity.x, targetVelocity.z).magnitude;
            if (Vector3.Dot(new Vector2(targetVelocity.x, targetVelocity.z), new Vector2(forwardVec.x, forwardVec.z)) < 0f)
                speed = -speed;

            // The target is first raised to the current speed so accelerating never slows the
            // bike, and braking from a forward target restarts at zero; from rest W adds 10 per
            // second, reaching 9 in 0.9 seconds.
            if (accInput != 0)
            {
                if (m_targetSpeed < speed)
                    m_targetSpeed = speed;

                if (accInput < 0 && m_targetSpeed > 0)
                    m_targetSpeed = 0;

                m_targetSpeed = Mathf.Clamp(m_targetSpeed + accInput * c_accRate * dt, -c_maxReverseSpeed, c_maxSpeed);
                targetVelocity = forwardVec.normalized * m_targetSpeed;
                targetVelocity.y = m_rb.velocity.y;
            }
            else
            {
                // With no input the slip-stripped velocity is kept, so the bike coasts while the
                // target decays for the next press.
                m_targetSpeed = Mathf.Lerp(m_targetSpeed, 0f, c_accRate * dt);
            }

            // Each step closes 4.5 × dt of the gap, about 9% at 50 Hz.
            m_rb.velocity = Vector3.Lerp(m_rb.velocity, targetVelocity, dt * c_velocityLerpRate);
        }
        else
        {
            m_targetSpeed = Mathf.Lerp(m_targetSpeed, 0f, c_accRate * dt);
        }

        m_speed = m_rb.velocity.magnitude;

        // The sign follows the full 3D velocity against forward, so backward motion gives negative
        // speed.
        if (Vector3.Dot(m_rb.velocity, forwardVec) < 0)
            m_speed = -m_speed;

		m_handlebarMesh.transform.localRotation = m_initialHandlebarRot * Quaternion.Euler(0f, m_steering * m_maxHandlebarRot, 0f);
	}

    void DoGroundedCheck()
    {
        var bikeUpVec = GetBikeUpVec();

        // A wheel counts as grounded if a ray straight down or along the bike's down vector hits
        // within 1.15 wheel radii.
        m_rearWheelGrounded = WheelRaycast(m_rearWheel.position, -Vector3.up) || WheelRaycast(m_rearWheel.position, -bikeUpVec);
        m_frontWheelGrounded = WheelRaycast(m_frontWheel.position, -Vector3.up) || WheelRaycast(m_frontWheel.position, -bikeUpVec);
    }

    bool WheelRaycast(Vector3 from, Vector3 ray)
    {
        return Physics.Raycast(new Ray(from, ray), m_wheelRadius * 1.15f, m_collisionLayers);
    }
}
