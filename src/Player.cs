/*
 * Drives the player piece through moves and deaths. MoveWay squashes and stretches the piece with
 * iTween while tweening it toward the wall point for the chosen direction. When that tween ends,
 * MoveToTarget asks the game state's center object how the move went: OK reports success, FAIL
 * plays a burn effect and opens the dead menu, and RESET bounces the piece back along a quadratic
 * Bézier curve. Obstacles call DeadByObstacle, which plays a death effect for the given kind of
 * death. Across calls, lastMoveWay picks the wall and direction, and canNotDeadState shields the
 * piece from deaths between a successful move and ScaleEnd.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum MOVEWAY
{
    UP,DOWN,LEFT,RIGHT
}

public class Player : MonoBehaviour
{
	public GameObject sparkCharacter;
	public GameObject currentCharacter;
	public GameObject[] characters;

	/// <summary>
	/// Resets the piece for a new run. It returns early if Awake has not yet set inited. Otherwise
	/// it re-enables the animator, hides the spark and previous characters, shows the character
	/// chosen in RecordManager, clears the death guard and restores the starting pose.
	/// </summary>
	public void Init()
	{
		if(!inited) return;

		PlayerDeadParticle.instance.Init();
        anim.enabled = true;
        sparkCharacter.SetActive(false);
        currentCharacter.SetActive(false);

        // characterIndex must lie within the characters array, because the same index also selects
        // a death effect in PlayerDeadParticle.
        currentCharacter = characters[RecordManager.instance.characterIndex];
        currentCharacter.SetActive (true);

		canNotDeadState = false;

        transform.localPosition = baseLocalPos;
		transform.localEulerAngles = Vector3.zero;
	}

    public static Player instance { get; private set; }
    /// <summary>
    /// Indexed by (int)MOVEWAY, so entries must follow UP, DOWN, LEFT, RIGHT.
    /// </summary>
    public Vector3[] walls;

    public float moveSpeed = 1.0f;

    public float moveTime = 0.1f;
    public float scaleValue = 0.5f;
    public float scaleTime = 0.1f;
    /// <summary>
    /// This is the uniform rest scale, and every stretch is a multiple of it. With the defaults, a
    /// horizontal move stretches x to 367.5 and squashes y to 91.875.
    /// </summary>
    public float scaleDefaultValue = 183.75f;

    public Vector3 baseLocalPos;

    public float deadTime = 0.5f;

    /// <summary>
    /// inited becomes true in Awake. canNotDeadState is true from an OK move until ScaleEnd runs,
    /// and DeadByObstacle ignores hits while it is set.
    /// </summary>
    bool inited;
    bool canNotDeadState;

    public Animator anim;

    private void Awake()
    {
        // The position is captured before any tween moves the piece, so Init, the bounce and
        // ShowCharacter all return to the same start.
        baseLocalPos = transform.localPosition;

        instance = this;
		inited = true;
    }

    public bool canMove = true;

    public MOVEWAY lastMoveWay = MOVEWAY.RIGHT;

    /// <summary>
    /// The animator is disabled so it cannot overwrite the tweened scale and position. All tweens
    /// and coroutines are stopped so that a new input replaces any unfinished move or bounce.
    /// </summary>
    public void MoveWay(MOVEWAY moveWay)
    {
        if (canMove)
        {
            anim.enabled = false;

            iTween.Stop(gameObject);
            
            lastMoveWay = moveWay;

            StopAllCoroutines();
    
            StartCoroutine(MoveWayProcess());

			// The integer overload of Random.Range excludes its upper bound, so idx is 0, 1 or 2
			// and exactly one of the three move sounds plays.
			int idx = Random.Range(0, 3);
			if(idx == 0) SoundManager.instance.PlaySFX(SFX.MOVE1);
			if(idx == 1) SoundManager.instance.PlaySFX(SFX.MOVE2);
			if(idx == 2) SoundManager.instance.PlaySFX(SFX.MOVE3);
        }
    }

    /// <summary>
    /// Resets the scale, then starts two named tweens. ScalePlayer stretches the piece along the
    /// movement axis and squashes it across that axis. MovePlayer travels linearly to the wall
    /// point and calls MoveToTarget on completion. The names let the later code stop each tween
    /// separately. The coroutine itself ends after one frame, and the tweens run on without it.
    /// </summary>
    IEnumerator MoveWayProcess()
    {
        var targetPos = walls[(int)lastMoveWay];
        transform.localScale = Vector3.one * scaleDefaultValue;
        Hashtable hashScale = new Hashtable();
        if (lastMoveWay == MOVEWAY.LEFT || lastMoveWay == MOVEWAY.RIGHT)
        {
            hashScale.Add("x", 2*scaleDefaultValue);
            hashScale.Add("y", scaleValue*scaleDefaultValue);
        }
        else
        {
            hashScale.Add("x", scaleValue*scaleDefaultValue);
            hashScale.Add("y", 2*scaleDefaultValue);
        }
        hashScale.Add("name", "ScalePlayer");
        // With the defaults, the scale tween lasts 0.11 s and the move lasts 0.1 s, so
        // MoveToTarget normally runs while ScalePlayer is still going and stops it.
        hashScale.Add("time", scaleTime+0.01f);
        hashScale.Add("easetype", iTween.EaseType.easeOutExpo);
        hashScale.Add("islocal", true);
        hashScale.Add("oncomplete", "ScaleEnd");
        iTween.ScaleTo(gameObject, hashScale);

        Hashtable hash = new Hashtable();
        hash.Add("name", "MovePlayer");
        hash.Add("position", targetPos);
        hash.Add("time", moveTime);
        hash.Add("easetype", iTween.EaseType.linear);
        hash.Add("islocal", true);
        hash.Add("oncomplete", "MoveToTarget");
        iTween.MoveTo(gameObject, hash);
        yield return null;
    }

    /// <summary>
    /// iTween calls this through the move tween's oncomplete once the piece reaches the wall point.
    /// The move's result comes from CheckCollision for lastMoveWay.
    /// </summary>
    void MoveToTarget()
    {
        var collState = GameState.instance.centerObj.CheckCollision(lastMoveWay);
        iTween.StopByName("ScalePlayer");
        if (collState == COLLISIONSTATE.OK)
        {
            // The guard is set before MoveOK so that contact with an obstacle during the follow-up
            // does not kill the piece. ScaleEnd clears it.
            canNotDeadState = true;
            GameState.instance.MoveOK();
        }
        else if (collState == COLLISIONSTATE.FAIL)
        {
            transform.localScale = Vector3.one * scaleDefaultValue;
            iTween.StopByName("MovePlayer");

            var curPos = baseLocalPos;

            if (lastMoveWay == MOVEWAY.LEFT || lastMoveWay == MOVEWAY.RIGHT)
            {
				curPos.x = 2.5f;
				curPos.z = 3.0f;

                if (lastMoveWay == MOVEWAY.LEFT) curPos.x *= -1;
            }
            else if (lastMoveWay == MOVEWAY.UP)
            {
                curPos.x = curPos.x + 1;
				curPos.z = 3.0f;
            }
            else
            {
                curPos.x = curPos.x + 1.2f;
				curPos.z = 3.1f;
            }

            Vector3[] path = new Vector3[3];
            path[0] = transform.localPosition;
            path[1] = curPos;
            if (lastMoveWay == MOVEWAY.LEFT || lastMoveWay == MOVEWAY.RIGHT)
            {
                path[2] = baseLocalPos;
            }
            else
            {
                path[2] = baseLocalPos + Vector3.right;
            }

			// The burn effect uses the world position, while the paths above are in local space.
			PlayerDeadParticle.instance.PlayDeadParticleBurn(transform.position);

			GameState.instance.DeadMenuActive();
			currentCharacter.SetActive(false);
        }
        else if (collState == COLLISIONSTATE.RESET)
        {
            iTween.StopByName("ScalePlayer");
            transform.localScale = Vector3.one * scaleDefaultValue;
            iTween.StopByName("MovePlayer");

            // Builds a three-point bounce. For LEFT or RIGHT, the control point sits at x ±2 and z
            // 2, so LEFT gives x -2. For UP or DOWN, the control point is baseLocalPos itself.
            // Every bounce ends at baseLocalPos.
            var curPos = baseLocalPos;

            if (lastMoveWay == MOVEWAY.LEFT || lastMoveWay == MOVEWAY.RIGHT)
            {
                curPos.x = 2f;
                curPos.z = 2.0f;

                if (lastMoveWay == MOVEWAY.LEFT) curPos.x *= -1;
            }

            Vector3[] path = new Vector3[3];
            path[0] = transform.localPosition;
            path[1] = curPos;
            path[2] = baseLocalPos;

            StartCoroutine(MoveProcess(path[0], path[1], path[2], moveTime));

            SoundManager.instance.PlaySFX(SFX.WALL_HIT);
        }
    }

    /// <summary>
    /// Returns early if the game is already dead or the post-move guard is set. Otherwise it opens
    /// the dead menu and stops the move before branching on the kind of death.
    /// </summary>
    public void DeadByObstacle(Vector3 targetPos, DEADSTATE deadState)
    {
        if (GameState.instance.isDead) return;

		if(canNotDeadState) return;

		GameState.instance.DeadMenuActive();
        iTween.StopByName("MovePlayer");
		if (deadState == DEADSTATE.SPARK)
        {
            // dirVec points from the piece toward the obstacle. Its x component chooses whether
            // the piece is knocked to the side or straight back.
            var dirVec = (targetPos - transform.position);
            dirVec.Normalize();

            Vector3[] path = new Vector3[3];

            Vector3 nextTargetPos = transform.localPosition;
            if (dirVec.x > 0.5f)
            {
                // Example: an obstacle directly to the right gives dirVec (1,0,0). The control
                // point becomes local minus (1,0,0) plus one unit forward, with z later forced to
                // 3. The end point is two units left, away from the obstacle.
                nextTargetPos = transform.localPosition - dirVec*1f;
                nextTargetPos += Vector3.forward;

                path[2] = transform.localPosition - Vector3.right * 2;
            }
            else if (dirVec.x < -0.5f)
            {
                nextTargetPos = transform.localPosition - dirVec*1f;
                nextTargetPos += Vector3.forward;

                path[2] = transform.localPosition - Vector3.left * 2;
            }
            else
            {
                nextTargetPos.x += 1f;
                
                path[2] = transform.localPosition + Vector3.right; 
            }
			nextTargetPos.z = 3.0f;

            path[0] = transform.localPosition;
            path[1] = nextTargetPos;

            iTween.StopByName("ScalePlayer");
            transform.localScale = Vector3.one * scaleDefaultValue;

            // The spark death flies along the curve while a separate spark character replaces the
            // normal one.
            StartCoroutine(DeadProcess(path[0], path[1], path[2], deadTime));
			sparkCharacter.SetActive(true);
			currentCharacter.SetActive(false);
        }
        else if (deadState == DEADSTATE.BURN)
        {
            PlayerDeadParticle.instance.PlayDeadParticleBurn(transform.position);

            currentCharacter.SetActive(false);
        }
        else if(deadState == DEADSTATE.WATER)
        {
            PlayerDeadParticle.instance.PlayDeadParticleWater(transform.position);

            currentCharacter.SetActive(false);
        }
        else if( deadState == DEADSTATE.NORMAL)
        {
            PlayerDeadParticle.instance.PlayDeadParticle(transform.position);

            currentCharacter.SetActive(false);
        }
    }

    /// <summary>
    /// iTween calls this as the oncomplete of a scale tween. It hands control back to the animator
    /// and lifts the death guard.
    /// </summary>
    void ScaleEnd()
    {
        anim.enabled = true;

		canNotDeadState = false;
    }

    /// <summary>
    /// Advances t = elapsed / time, clamped to 0–1, once per frame and sets the position on the
    /// curve. The final assignment lands exactly on thirdPos. If time is 0, then 0/0 is NaN, the
    /// loop is skipped, and the piece jumps straight to the end.
    /// </summary>
    IEnumerator MoveProcess(Vector3 pathStart, Vector3 secondPos, Vector3 thirdPos, float time)
    {
        float deltaTime = 0;

        while (deltaTime / time < 1)
        {
            deltaTime += Time.deltaTime;
            float curValue = Mathf.Clamp(deltaTime / time, 0, 1);
            transform.localPosition = bezier(pathStart, secondPos, thirdPos, curValue);
            yield return new WaitForEndOfFrame();
        }

        transform.localPosition = bezier(pathStart, secondPos, thirdPos, 1);
    }

    /// <summary>
    /// Follows the same curve timing as MoveProcess while turning the yaw toward 65 degrees, or -65
    /// when the last move was RIGHT. easeInExpo starts near 0 (65/1024 ≈ 0.06) and reaches the full
    /// angle on the final frame, where t is clamped to 1.
    /// </summary>
    IEnumerator DeadProcess(Vector3 pathStart, Vector3 secondPos, Vector3 thirdPos, float time)
    {
        anim.enabled = false;
		GameState.instance.DeadMenuActive();

        var angle = transform.localEulerAngles;

        float deltaTime = 0;
        while (deltaTime / time < 1)
        {
            deltaTime += Time.deltaTime;
            float curValue = Mathf.Clamp(deltaTime / time, 0, 1);

            transform.localPosition = bezier(pathStart, secondPos, thirdPos, curValue);

            if (lastMoveWay != MOVEWAY.RIGHT)
            {
                angle.y = easeInExpo(0f, 65, curValue);
            }
            else
            {
                angle.y = easeInExpo(0f, -65, curValue);
            }
            transform.localEulerAngles = angle;

            yield return new WaitForEndOfFrame();
        }

        transform.localPosition = bezier(pathStart, secondPos, thirdPos, 1);
    }


    /// <summary>
    /// Quadratic Bézier: (1-mu)²·p1 + 2(1-mu)mu·p2 + mu²·p3. The curve passes through p1 and p3 but
    /// only bends toward p2. At mu 0.5 it gives 0.25·p1 + 0.5·p2 + 0.25·p3.
    /// </summary>
    Vector3 bezier(Vector3 p1, Vector3 p2, Vector3 p3, float mu)
    {
        float mum1, mum12, mu2;
        mu2 = mu * mu;
        mum1 = 1 - mu;
        mum12 = mum1 * mum1;

        Vector3 p = new Vector3();

        p.x = p1.x * mum12 + 2 * p2.x * mum1 * mu + p3.x * mu2;
        p.y = p1.y * mum12 + 2 * p2.y * mum1 * mu + p3.y * mu2;
        p.z = p1.z * mum12 + 2 * p2.z * mum1 * mu + p3.z * mu2;


        return p;
    }

	public void HideCharacter()
	{
	}

	/// <summary>
	/// Places the piece on the wall opposite the last move so it appears to enter from that side.
	/// It then tweens back to baseLocalPos and restores the rest scale. The scale tween's
	/// oncomplete runs ScaleEnd.
	/// </summary>
	public void ShowCharacter()
	{
		if (lastMoveWay == MOVEWAY.UP)
		{
			transform.localPosition = walls[(int)MOVEWAY.DOWN];
		}
		else if (lastMoveWay == MOVEWAY.LEFT)
		{
			transform.localPosition = walls[(int)MOVEWAY.RIGHT];
		}
		else if (lastMoveWay == MOVEWAY.RIGHT)
		{
			transform.localPosition = walls[(int)MOVEWAY.LEFT];
		}
		else if (lastMoveWay == MOVEWAY.DOWN)
		{
			transform.localPosition = walls[(int)MOVEWAY.UP];
		}

		// These tweens have no names, so StopByName calls leave them running. Only the iTween.Stop
		// in MoveWay halts them.
		Hashtable hashMove = new Hashtable();
		hashMove.Add("position", baseLocalPos);
		hashMove.Add("time", moveTime);
		hashMove.Add("easetype", iTween.EaseType.linear);
		hashMove.Add("islocal", true);
		iTween.MoveTo(gameObject, hashMove);

		Hashtable hashScaleFinal = new Hashtable();
		hashScaleFinal.Add("scale", Vector3.one * scaleDefaultValue);
		hashScaleFinal.Add("time", scaleTime);
		hashScaleFinal.Add("easetype", iTween.EaseType.easeOutExpo);
		hashScaleFinal.Add("islocal", true);
		hashScaleFinal.Add("oncomplete", "ScaleEnd");
		iTween.ScaleTo(gameObject, hashScaleFinal);
	}

	float easeInOutExpo(float start, float end, float value)
    {
        value /= .5f;
        end -= start;
        if (value < 1) return end * 0.5f * Mathf.Pow(2, 10 * (value - 1)) + start;
        value--;
        return end * 0.5f * (-Mathf.Pow(2, -10 * value) + 2) + start;
    }

    /// <summary>
    /// Exponential ease-in from start to end. Value 0 gives start + (end-start)/1024, and value 1
    /// gives end.
    /// </summary>
    float easeInExpo(float start, float end, float value)
    {
        end -= start;
        return end * Mathf.Pow(2, 10 * (value - 1)) + start;
    }

    float easeOutExpo(float start, float end, float value)
    {
        end -= start;
        return end * (-Mathf.Pow(2, -10 * value) + 1) + start;
    }
}
