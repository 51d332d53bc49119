/*
 * Zooms a Cinemachine virtual camera by lengthening or shortening its transposer follow offset
 * along its own direction, driven each frame by a float input action. Start records the starting
 * offset length, which both clamps measure from, so ZoomCam needs Start to have run.
 */
using UnityEngine;
using Cinemachine;
using UnityEngine.InputSystem;

public class CameraZoom : MonoBehaviour
{
    [SerializeField] private CinemachineVirtualCamera cam;
    [SerializeField] private float sensitivity;
    [SerializeField] private InputActionReference zoom;
    private CinemachineTransposer trans;
    [SerializeField] private Vector2 maxZoom;
    private float defaultZoom;

    // Start is called before the first frame update
    void Start()
    {
        trans = cam.GetCinemachineComponent<CinemachineTransposer>();
        defaultZoom = trans.m_FollowOffset.magnitude;
    }

    // Update is called once per frame
    void Update()
    {
        ZoomCam(zoom.action.ReadValue<float>());
    }
    
    public void ZoomCam(float strength)
    {
        trans.m_FollowOffset += trans.m_FollowOffset.normalized * strength * sensitivity;

        float val = defaultZoom - trans.m_FollowOffset.magnitude;
        // maxZoom.x caps the distance from the default in either direction; with default 10 and x
        // 3, a length of 6 gives val 4 and is set back to 7.
        if (Mathf.Abs(val) >= maxZoom.x)
        {
            trans.m_FollowOffset = trans.m_FollowOffset.normalized * (defaultZoom + maxZoom.x * -Mathf.Sign(val));
        }
        // maxZoom.y sets a separate minimum length of default minus y.
        if (trans.m_FollowOffset.magnitude <= defaultZoom - maxZoom.y)
        {
            trans.m_FollowOffset = trans.m_FollowOffset.normalized * Mathf.Abs( (defaultZoom - maxZoom.y));
        }
    }
}
