/*
 * Moves a camera rig after the player's bike and frames it from one of two mirrored viewpoints,
 * chosen by whether the bike is heading fast along +Z or -Z. Start records the authored offset and
 * rotations and builds their mirrors; Update eases a blend between the two, widens the field of
 * view with speed, then layers the death view and the intro/win view on top. The later blends are
 * applied after the direction blend, so they override it as they approach 1.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    [SerializeField]
    Transform m_camTargetTransform;
    [SerializeField]
    Transform m_camTargetTransformDead;
    [SerializeField]
    Transform m_camTargetTransformWin;
    [SerializeField]
    Camera m_camera;
    [SerializeField]
    float m_nearFov;
    [SerializeField]
    float m_farFov;

    BikeController m_target;
    Vector3 m_camTargetOfs;
    Quaternion m_camTargetDir;
    Quaternion m_camControllerDir;

    Vector3 m_camTargetOfsMirrored;
    Quaternion m_camTargetDirMirrored;
    Quaternion m_camControllerDirMirrored;
    float m_dirLerp;
    float m_fovLerp;
    float m_targetLerp;
    float m_deadLerp;
    float m_winLerp;

    void Start()
    {
        m_target = FindObjectOfType<BikeController>();

        m_camTargetOfs = m_camTargetTransform.position - transform.position;
        m_camTargetDir = m_camTargetTransform.localRotation;
        m_camControllerDir = transform.localRotation;
        
        // LookRotation keeps only the forward direction, so any roll in the authored rotations is
        // lost in the mirrored versions.
        var vec = m_camTargetDir * Vector3.forward;
        vec.z = -vec.z;
        m_camTargetDirMirrored = Quaternion.LookRotation(vec);
        
        m_camTargetOfsMirrored = m_camTargetTransform.position - transform.position;
        m_camTargetOfsMirrored.z = -m_camTargetOfsMirrored.z;
        
        vec = m_camControllerDir * Vector3.forward;
        vec.x = -vec.x;
        m_camControllerDirMirrored = Quaternion.LookRotation(vec);
    }

    void Update()
    {
        if (m_target != null)
        {
            // During the intro the rig snaps to the bike. Afterwards it eases toward it by eight
            // times the frame time.
            if (GameManager.Instance.IntroTimer > 0)
                transform.position = m_target.TransformToChase.position;
            else
                transform.position = Vector3.Lerp(transform.position, m_target.TransformToChase.position, Time.deltaTime * 8f);

            // The side only flips when the bike is fast and within about 60 degrees of an axis;
            // between those, the previous choice stays.
            var fwdz = m_target.transform.forward.z;
            if (m_target.IsMovingFast)
            {
                if (fwdz > 0.5f)
                    m_targetLerp = 1;
                if (fwdz < -0.5f)
                    m_targetLerp = 0;
            }

            // The blend moves 0.75 per second, so a full swap takes about 1.33 seconds, and the
            // field of view is only updated once it has settled.
            if (m_dirLerp < m_targetLerp)
                m_dirLerp = Mathf.Clamp01(m_dirLerp + Time.deltaTime * 0.75f);
            else if (m_dirLerp > m_targetLerp)
                m_dirLerp = Mathf.Clamp01(m_dirLerp - Time.deltaTime * 0.75f);
            else
            {
                // Field of view widens at rate 4 but narrows at rate 1; reversing makes the blend
                // negative, which Mathf.Lerp clamps to the near value.
                if (m_target.NormalizedSpeed > m_fovLerp)
                    m_fovLerp = Mathf.Lerp(m_fovLerp, m_target.NormalizedSpeed, Time.deltaTime * 4f);
                else
                    m_fovLerp = Mathf.Lerp(m_fovLerp, m_target.NormalizedSpeed, Time.deltaTime * 1f);

                m_camera.fieldOfView = Mathf.Lerp(m_nearFov, m_farFov, m_fovLerp);
            }

            var lerpamt = Mathf.SmoothStep(0f, 1f, m_dirLerp);
            m_camTargetTransform.position = transform.position + Vector3.Lerp(m_camTargetOfs, m_camTargetOfsMirrored, lerpamt);
            m_camTargetTransform.localRotation = Quaternion.Slerp(m_camTargetDir, m_camTargetDirMirrored, lerpamt);
            transform.localRotation = Quaternion.Slerp(m_camControllerDir, m_camControllerDirMirrored, lerpamt);

            // Death takes priority, and m_deadLerp is never reset here, so the dead view persists
            // until the scene reloads.
            if (GameManager.Instance.PlayerBike.IsDead)
            {
                m_deadLerp = Mathf.Lerp(m_deadLerp, 1f, Time.deltaTime);
            }
            else if (GameManager.Instance.IntroTimer > 0)
            {
                // With the intro timer at 2 or more this gives 2, clamped to a full win view; at 1
                // it still gives 1, and it then eases to 0 as the timer reaches 0.
                m_winLerp = Mathf.SmoothStep(0f, 2f, GameManager.Instance.IntroTimer * 0.5f);
            }
            else if (GameManager.Instance.IsSuccess)
            {
                m_winLerp = Mathf.Lerp(m_winLerp, 1f, Time.deltaTime);
            }
            else
            {
                m_winLerp = 0f;
            }

            // blend to look back as the player dies
            if (m_deadLerp > 0)
            {
                m_camTargetTransform.position = Vector3.Lerp(m_camTargetTransform.position, m_camTargetTransformDead.position, m_deadLerp);
                m_camTargetTransform.localRotation = Quaternion.Slerp(m_camTargetTransform.localRotation, m_camTargetTransformDead.localRotation, m_deadLerp);
                // The death view narrows toward 20 degrees and the win view toward 25.
                m_camera.fieldOfView = Mathf.Lerp(m_camera.fieldOfView, 20, m_deadLerp);
                transform.localRotation = Quaternion.Slerp(transform.localRotation, Quaternion.Euler(0f, 90f, 0f), m_deadLerp);
            }

            if (m_winLerp > 0)
            {
                m_camTargetTransform.position = Vector3.Lerp(m_camTargetTransform.position, m_camTargetTransformWin.position, m_winLerp);
                m_camTargetTransform.localRotation = Quaternion.Slerp(m_camTargetTransform.localRotation, m_camTargetTransformWin.localRotation, m_winLerp);
                m_camera.fieldOfView = Mathf.Lerp(m_camera.fieldOfView, 25, m_winLerp);
                transform.localRotation = Quaternion.Slerp(transform.localRotation, Quaternion.Euler(0f, 90f, 0f), m_winLerp);
            }
        }
    }
}
