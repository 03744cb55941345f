/*
 * Keeps the camera at the player's position minus diff, which Start sets so the camera sits 3
 * units up and 12 along +z; PlayerController's ScaleUp widens both parts.
 */
using UnityEngine;

public class CamController : MonoBehaviour {

    public Transform player;
    Transform m_Transform;
    [HideInInspector]
    public Vector3 diff;
    public float diffZ;
    public float diffY;
    float speed = 2f;

    Vector3 targetPos;

    void Start () {
        m_Transform = GetComponent<Transform>();
        diff = new Vector3(0f, -3f, -12f);
    }
	
	void LateUpdate ()
    {
        
        targetPos = player.position - diff;

        // Covers half the remaining gap each frame, so the lag depends on frame rate.
        m_Transform.position = Vector3.LerpUnclamped(m_Transform.position, targetPos, 0.5f);
        
    }
}
