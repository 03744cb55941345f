/*
 * Moves the player while the mouse or touch is held. The drag from the press point is divided by a
 * screen-width factor and clamped to speed on each axis, and FixedUpdate passes the result to
 * CharacterController.SimpleMove. Objects entering the trigger are pulled in, destroyed and scored
 * by ScaleUp. ScaleUp grows the collider, widens the camera offset and unlocks larger tags before
 * asking GameManager to re-rank.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerController : MonoBehaviour {

    Rigidbody rb;
    public GameObject crown;

    public CamController cam;

    CharacterController cc;
    
    public Transform hole;
    public Transform m_collider;
    Transform m_Transform;
    Vector3 scale;
    Quaternion quaternion;
    AudioSource audioSource;

    public TextMesh nameText;
    [HideInInspector]
    public int score;
    public float speed;

    int divideFactor;
    Vector3 startPos;
    Vector3 diff;
    
    Vector3 moveVector;
    Vector3 currentPos;
    bool canMove;

    bool canEatMedium;
    bool canEatLarge;
    bool canEatExtraLarge;

    Vector3 colliderPos;

    string extraSmall = "ExtraSmall";
    string small = "Small";
    string medium = "Medium";
    string large = "Large";
    string extraLarge = "ExtraLarge";
    string tree = "Tree";
    char h = 'h';
    WaitForSeconds waitMoveUp = new WaitForSeconds(0.02f);
    Vector3 scaleInc = new Vector3(0.012f, 0f, 0.012f);
    bool canScaleUp = true;

    void Start ()
    {
        rb = GetComponent<Rigidbody>();
        cc = GetComponent<CharacterController>();
        m_Transform = GetComponent<Transform>();
        audioSource = GetComponent<AudioSource>();
        scale = m_collider.localScale;
        // Pixels of drag per unit of speed; on a 1080-pixel-wide screen it is 1080 / 50 = 21, with
        // integer division dropping the remainder.
        divideFactor = Screen.width / 50;
        // Replaces any value set in the inspector.
        speed = 15f;
    }
	
	void Update ()
    {
		if (Input.GetMouseButtonDown(0))
        {
            canMove = true;
            startPos = Input.mousePosition;
        }
        else if(Input.GetMouseButton(0))
        {
            // Press point minus current point, so dragging right or up gives a negative x or y. On
            // a 1080-wide screen, 210 pixels to the right gives diff.x = -10, and 420 pixels gives
            // -20, which is clamped to -15.
            diff = startPos - Input.mousePosition;
            diff = diff / divideFactor;
            if (diff.x > speed)
            {
                diff.x = speed;
            }
            else if (diff.x < -speed)
            {
                diff.x = -speed;
            }

            if (diff.y > speed)
            {
                diff.y = speed;
            }
            else if (diff.y < -speed)
            {
                diff.y = -speed;
            }

            moveVector.x = diff.x ;
            // Screen y drives world z. SimpleMove ignores the y part and applies gravity itself.
            moveVector.z = diff.y ;

            
            // Turns the hole to face its velocity. A zero velocity is skipped so the hole keeps its
            // last facing.
            if(rb.velocity != Vector3.zero)
            {
                hole.eulerAngles = Quaternion.LookRotation(rb.velocity).eulerAngles;
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            // Releasing stops movement and clears any leftover Rigidbody velocity.
            canMove = false;
            rb.velocity = Vector3.zero;
        }        
	}

    private void FixedUpdate()
    {
        if (canMove)
        {
            cc.SimpleMove(moveVector);
        }   
    }

    /// <summary>
    /// Uses the same tag rules as the rivals and also plays a sound. Disabling the trigger first
    /// stops one object from being taken twice.
    /// </summary>
    void OnTriggerEnter(Collider col)
    {

        if (col.CompareTag(small))
        {
            col.enabled = false;
            audioSource.Play();
            StartCoroutine(MoveUp(col.transform));
        }
        else if (col.CompareTag(medium))
        {
            if(canEatMedium)
            {
                col.enabled = false;
                audioSource.Play();
                StartCoroutine(MoveUp(col.transform));
            }
        }
        else if(col.CompareTag(large))
        {
            if(canEatLarge)
            {
                col.enabled = false;
                audioSource.Play();
                StartCoroutine(MoveUp(col.transform));
            }
        }
    }

    /// <summary>
    /// Moves the object in ten steps of up to 2 units each, 0.02 s apart, toward the player's
    /// current position, then destroys it and scores.
    /// </summary>
    IEnumerator MoveUp(Transform target)
    {
        for (int i = 0; i < 10; i++)
        {
            target.position = Vector3.MoveTowards(target.position, m_Transform.position, 2f);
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
    /// Accepts one call per 0.3 s, and a call inside that window returns before scoring, so an
    /// object finishing MoveUp then adds no point. Collider growth stops at score 100, but the
    /// camera offset keeps widening by 0.05 per point on y and z.
    /// </summary>
    public void ScaleUp()
    {
        if (!canScaleUp)
            return;

        canScaleUp = false;
        Invoke("EnableScaleUp", 0.3f);
        if (score < 100)
        {
            scale += scaleInc;
            m_collider.localScale = scale;
        }
        score++;

        cam.diff.y -= 0.05f;
        cam.diff.z -= 0.05f;

        if (score > 15)
        {
            canEatMedium = true;
        }
        // Large unlocks at score 81 here, against 61 for rivals; Medium unlocks at 16 for both.
        if (score > 80)
        {
            canEatLarge = true;
        }
        GameManager.instance.ScoreAdded();
    }

    void EnableScaleUp()
    {
        canScaleUp = true;
    }

    /// <summary>
    /// Clears velocity when GameManager disables the player at elimination or game over.
    /// </summary>
    private void OnDisable()
    {
        rb.velocity = Vector3.zero;
    }
}
