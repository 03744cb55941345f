/*
 * Runs an AI rival that wanders between random children of randPoints on the NavMesh and turns
 * toward objects hit by rays from its two sweeping eyes, but only when that tag's size is
 * unlocked. A hit writes agentPos, which Update passes to the agent every frame, and blocks
 * raycasts for 2 s. Objects touching the trigger are pulled in, destroyed and scored by ScaleUp.
 * ScaleUp grows the collider, unlocks larger tags and asks GameManager to re-rank.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class EnemyController : MonoBehaviour {

    Rigidbody rb;
    public GameObject crown;
    NavMeshAgent agent;
    public Transform hole;
    public Transform m_collider;
    public Transform randPoints;
    Transform m_Transform;
    Vector3 scale;
    Quaternion quaternion;
    Transform nameTransform;
    public TextMesh nameText;
    [HideInInspector]
    public int score;

    public Transform eyeLeft;
    public Transform eyeRight;

    private Vector3 agentPos;
    private Vector3 targetPos;

    bool canEatMedium;
    bool canEatLarge;
    bool canEatExtraLarge;
    float raycastLength = 30f;
    /// <summary>
    /// One sweep step every 0.05 s. At 1 degree per step, each 30-degree sweep takes 1.5 s and a
    /// full out-and-back cycle takes 3 s.
    /// </summary>
    WaitForSeconds waitRaycast = new WaitForSeconds(0.05f);
    bool canRayCast = true;
    
    Vector3 colliderPos;

    string extraSmall = "ExtraSmall";
    string small = "Small";
    string medium = "Medium";
    string large = "Large";
    string extraLarge = "ExtraLarge";
    string tree = "Tree";
    WaitForFixedUpdate waitMoveUp = new WaitForFixedUpdate();
    /// <summary>
    /// Added to the collider's x and z for each point. y is left alone, so the collider widens
    /// without getting taller.
    /// </summary>
    Vector3 scaleInc = new Vector3(0.012f, 0f, 0.012f);

    void Start ()
    {
        rb = GetComponent<Rigidbody>();
        m_Transform = GetComponent<Transform>();
        scale = m_collider.localScale;
        agent = GetComponent<NavMeshAgent>();
        nameTransform = nameText.GetComponent<Transform>();
        agentPos = randPoints.GetChild(Random.Range(0, randPoints.childCount)).position;

        StartCoroutine(RotateEyes());
    }

    /// <summary>
    /// Turns the left eye +1 degree and the right eye -1 degree about y thirty times, then
    /// reverses, so each eye sweeps 30 degrees out and back. The closing StartCoroutine launches a
    /// fresh cycle, so sweeping continues until the GameObject is deactivated or destroyed.
    /// </summary>
    IEnumerator RotateEyes()
    {
        for (int i = 0; i < 30; i++)
        {
            eyeLeft.Rotate(0f, 1f, 0f);
            eyeRight.Rotate(0f, -1f, 0f);
            Debug.DrawRay(eyeLeft.position, eyeLeft.forward * raycastLength, Color.yellow);
            Debug.DrawRay(eyeRight.position, eyeRight.forward * raycastLength, Color.yellow);
            yield return waitRaycast;
        }
        for (int i = 0; i < 30; i++)
        {
            eyeLeft.Rotate(0f, -1f, 0f);
            eyeRight.Rotate(0f, 1f, 0f);
            Debug.DrawRay(eyeLeft.position, eyeLeft.forward * raycastLength, Color.yellow);
            Debug.DrawRay(eyeRight.position, eyeRight.forward * raycastLength, Color.yellow);
            yield return waitRaycast;
        }

        StartCoroutine(RotateEyes());
    }

    // Update is called once per frame
    void Update ()
    {
        // Holding B calls ScaleUp every frame, adding one point per frame.
        if (Input.GetKey(KeyCode.B))
        {
            ScaleUp();
        }


        agent.SetDestination(agentPos);
        // Within 1 unit of the current point, a new random point is chosen. A target set by Hit is
        // replaced the same way once it is reached.
        if (agent.remainingDistance < 1f)
        {
            agentPos = randPoints.GetChild(Random.Range(0, randPoints.childCount)).position;
        }


        if (canRayCast)
        {
            RaycastHit hit;
            // The right eye is cast only when the left ray hits nothing. It accepts Small, Medium
            // and Large, but not Tree or ExtraLarge.
            if (Physics.Raycast(eyeLeft.position, eyeLeft.forward, out hit, raycastLength))
            {
                if (hit.collider.CompareTag(tree))
                {
                    Hit(hit);
                }
                else if (hit.collider.CompareTag(small))
                {
                    Hit(hit);
                }
                else if (hit.collider.CompareTag(medium))
                {
                    if (canEatMedium)
                        Hit(hit);
                }
                else if (hit.collider.CompareTag(large))
                {
                    if (canEatLarge)
                        Hit(hit);
                }
                else if (hit.collider.CompareTag(extraLarge))
                {
                    if (canEatExtraLarge)
                        Hit(hit);
                }
            }
            else if (Physics.Raycast(eyeRight.position, eyeRight.forward, out hit, raycastLength))
            {
                if (hit.collider.CompareTag(small))
                {
                    Hit(hit);
                }
                else if (hit.collider.CompareTag(medium))
                {
                    if(canEatMedium)
                        Hit(hit);
                }
                else if (hit.collider.CompareTag(large))
                {
                    if (canEatLarge)
                        Hit(hit);
                }
            }
        }
    }

    /// <summary>
    /// Sends the agent to the hit object's position, flattened to the rival's own height, and stops
    /// raycasting for 2 s so the next sweep step cannot switch the chase. If the target is
    /// destroyed, agentPos stays on that point until the rival reaches it.
    /// </summary>
    void Hit(RaycastHit hit)
    {
        canRayCast = false;
        targetPos = hit.collider.transform.position;
        targetPos.y = m_Transform.position.y;
        agentPos = targetPos;
        Invoke("EnableRayCast", 2f);
    }

    void EnableRayCast()
    {
        canRayCast = true;
    }

    /// <summary>
    /// Disabling the trigger first keeps the same object from being taken twice while MoveUp runs.
    /// ExtraSmall, Tree and other tags are ignored here.
    /// </summary>
    void OnTriggerEnter(Collider col)
    {

        if (col.CompareTag(small))
        {
            col.enabled = false;
            StartCoroutine(MoveUp(col.transform));
        }
        else if (col.CompareTag(medium))
        {
            if (canEatMedium)
            {
                col.enabled = false;
                StartCoroutine(MoveUp(col.transform));
            }
        }
        else if (col.CompareTag(large))
        {
            if (canEatLarge)
            {
                col.enabled = false;
                StartCoroutine(MoveUp(col.transform));
            }
        }
    }

    /// <summary>
    /// Pulls the target up to 1 unit per physics step toward the rival's current position for 20
    /// steps, then destroys it and scores one point.
    /// </summary>
    IEnumerator MoveUp(Transform target)
    {
        for (int i = 0; i < 20; i++)
        {
            target.position = Vector3.MoveTowards(target.position, m_Transform.position, 1f);
            yield return waitMoveUp;
        }
        Destroy(target.gameObject);
        ScaleUp();
    }

    void MoveDown(Transform trans, float target)
    {
        Vector3 pos = trans.position;
        pos.y -= 0.1f;
        trans.position = pos;
        if (pos.y < target)
        {
            Destroy(trans.gameObject);
            ScaleUp();
        }
    }

    /// <summary>
    /// Grows the collider only while score is 0 to 99, but score keeps counting past that. After 16
    /// points, x and z are 0.192 above their start. Score 16 unlocks Medium and score 61 unlocks
    /// Large.
    /// </summary>
    public void ScaleUp()
    {
        if (score < 100)
        {
            scale += scaleInc;
            m_collider.localScale = scale;
        }
        score++;

        if (score > 15)
        {
            canEatMedium = true;
        }
        if (score > 60)
        {
            canEatLarge = true;
        }
        GameManager.instance.ScoreAdded();
    }

    /// <summary>
    /// Clears Rigidbody velocity when GameManager disables this component at elimination or game
    /// over.
    /// </summary>
    private void OnDisable()
    {
        rb.velocity = Vector3.zero;
    }
}
