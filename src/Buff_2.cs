/*
 * Sprint buff: keeps a single Buff_2 on the object, multiplies the owner's move speed by
 * sprintspeed, plays the Sprint motion and shows a trail. Each LateUpdate zeroes velocity and
 * steers the owner a little toward its input, moving it one unit along the current direction. Once
 * the live time passes the sprint time derived from sprintdistance and sprintspeed, DestroyMyself
 * only starts a slowdown of param2 seconds that fades the trail. RealDestroyMyself does the real
 * removal.
 */
using UnityEngine;

class Buff_2 : Buff
{
    private Vector2 m_OrgDir;
    public bool m_bDone;
    private float fSlowSpeed;
    private float m_fAllSecond;
    public Charactor2D m_pLockedTarget;
    float m_fAngle;
    float m_fRadius;

    float fBuffDistance;
    float fSpeedRatio;
    float m_fBuffSpeed;
    float m_fBuffTime;

    private TrailRenderer trail;
    float m_fStartSlowTime;
    float m_fPrimWidth;

    public override void Start()
    {
        base.Start();
        // A newer sprint replaces older ones: every other Buff_2 on this object is removed at once
        // through RealDestroyMyself.
        Buff_2 []b2srs = this.GetComponents<Buff_2>();
        if (b2srs.Length > 1)
        {
            for (int i = 0; i < b2srs.Length; i++)
            {
                Buff_2 b2sr = b2srs[i];
                if (b2sr == this)
                {
                    continue;
                }
                b2sr.RealDestroyMyself();
            }
        }

        // Only the local player's character or an NPC can sprint; any other owner, or a hurt one,
        // ends here before the trail is found, so trail stays null.
        if (!(m_Owner is Charactor2D_My) && !m_Owner.IsNpc() )
        {
            RealDestroyMyself();
            return;
        }
        if (m_Owner.IsHurt())
        {
            RealDestroyMyself();
            return;
        }
        m_OrgDir = m_Owner.m_vLastNoneZeroInput;
        // Speed is multiplied here but RealDestroyMyself sets it back to exactly 1 rather than
        // dividing.
        m_Owner.m_fBuffMoveSpeed *= (float)(double)m_Owner.m_pRoleCfg["sprintspeed"];
        
        m_fAngle = (float)(double)m_pBuffCfg["param4"];
        m_fRadius = (float)(double)m_pBuffCfg["param5"];

        fBuffDistance = (float)(double)m_Owner.m_pRoleCfg["sprintdistance"];
        fSpeedRatio = (float)(double)m_Owner.m_pRoleCfg["sprintspeed"];

        // Worked: sprintspeed 2 and sprintdistance 3 give m_fBuffSpeed 0.5 and m_fBuffTime 3 / 0.5
        // = 6 seconds.
        m_fBuffSpeed = 1 / fSpeedRatio;
        m_fBuffTime = fBuffDistance / m_fBuffSpeed;
        
        m_Owner.ChangeMotionState(Charactor2D.eMotionState.Run, "Sprint", m_fBuffTime, 1f);
        Transform fxTran = GameUtil.FindChild(base.transform, "Effect_Sprinttrail");
        fxTran.gameObject.SetActive(true);
        trail = fxTran.GetComponent<TrailRenderer>();

        SetTrailAlpha(1);
        // The unscaled width is kept so ResetTrail can restore it after it is multiplied by the
        // model's x scale.
        m_fPrimWidth = trail.startWidth;
        trail.startWidth *= m_Owner.m_pModelHolder.localScale.x;
    }

    /// <summary>
    /// Sets three alpha keys: dstAlpha at the head, 0 at time dstAlpha, and 0 at the tail. A lower
    /// value therefore both dims and shortens the visible part; for example, 0.5 starts half opaque
    /// and is clear halfway along.
    /// </summary>
    private void SetTrailAlpha(float dstAlpha)
    {
        GradientAlphaKey[] gakArray = new GradientAlphaKey[3];
        gakArray[0] = new GradientAlphaKey(dstAlpha, 0.0f);
        gakArray[1] = new GradientAlphaKey(0.0f, dstAlpha);
        gakArray[2] = new GradientAlphaKey(0.0f, 1.0f);

        Gradient gradient = trail.colorGradient;
        gradient.alphaKeys = gakArray;
        trail.colorGradient = gradient;
    }

    private void ResetTrail()
    {
        if (!trail)
        {
            return;
        }

        trail.startWidth = m_fPrimWidth;
        trail.gameObject.SetActive(false);
    }

    /// <summary>
    /// Does the real removal: it resets speed to 1, runs the base teardown, then hides the trail.
    /// </summary>
    public void RealDestroyMyself()
    {
        m_Owner.m_fBuffMoveSpeed = 1;
        base.DestroyMyself();
        ResetTrail();
    }

    /// <summary>
    /// Does not remove the buff. It flags the slowdown and computes how fast 1/m_fBuffMoveSpeed
    /// changes per second; e.g. sprintspeed 2, GetMoveSpeed 1 and param2 0.5 give (0.5 - 1) / 0.5 =
    /// -1.
    /// </summary>
    public override void DestroyMyself()
    {
        m_bDone = true;

        m_fAllSecond = (float)(double)m_pBuffCfg["param2"];
        m_fStartSlowTime = Time.time;
        fSlowSpeed = (1 / (float)(double)m_Owner.m_pRoleCfg["sprintspeed"] - m_Owner.GetMoveSpeed()) / m_fAllSecond; 
    }

    protected override void LateUpdate()
    {
        // Start may have ended it already (another player's fish): it does no more.
        if (!trail) return;
        base.LateUpdate();

        // m_bDestroying makes the slowdown start only once.
        if (GetLiveTime() > m_fBuffTime && !m_bDestroying)
        {
            m_bDestroying = true;
            DestroyMyself();
        }
        // Velocity is cleared so physics adds nothing to the scripted Move below.
        m_Owner.m_Rigidbody.velocity = Vector3.zero;

        OrdinaryMove();

        if (m_bDone)
        {            
            m_fAllSecond -= Time.deltaTime;
            if (m_fAllSecond <= 0)
            {
                RealDestroyMyself();
            }
            else
            {
                // The inverse of the speed changes linearly: with speed 2 and fSlowSpeed -1, after
                // 0.25 s 1/speed = 0.5 + 0.25 = 0.75, so speed is about 1.33.
                m_Owner.m_fBuffMoveSpeed = 1 / (1 / m_Owner.m_fBuffMoveSpeed - Time.deltaTime * fSlowSpeed);
                // Alpha falls from 1 to 0 over the param2 seconds that began in DestroyMyself.
                float fAlpha = 1.0f - (Time.time - m_fStartSlowTime) / (float)(double)m_pBuffCfg["param2"];
                SetTrailAlpha(fAlpha);
            }
        }

        // A hurt owner loses the trail, but the sprint movement itself goes on.
        if (m_Owner.IsHurt())
        {
            ResetTrail();
        }
    }


    /// <summary>
    /// With no input the target is right. If the target is within about 90 degrees of facing, the
    /// direction moves 2% toward it; otherwise it moves 2% toward the facing's perpendicular on the
    /// target's side, so the owner turns instead of reversing. The destination is the position plus
    /// that unit direction.
    /// </summary>
    private void OrdinaryMove()
    {
        Vector2 hadInput = m_Owner.GetInput();
        Vector3 target = hadInput.normalized;

        if (target == Vector3.zero)
        {
            target = Vector3.right;
        }

        Vector3 vForwardDir = m_Owner.m_pModelHolder.right;
        vForwardDir.z = 0;
        vForwardDir.Normalize();

        float fAngle = Vector2.Dot(target, vForwardDir);
        if (fAngle > -Mathf.Epsilon)
        {
            Vector3 curDir = Vector2.Lerp(vForwardDir, target, 0.02f).normalized;
            m_OrgDir = curDir;
        }
        else
        {
            Vector3 newVec = new Vector3(-vForwardDir.y, vForwardDir.x);
            Vector3 cross = Vector3.Cross(vForwardDir, target).normalized;
            Vector3 cross2 = Vector3.Cross(vForwardDir, newVec).normalized;
            // The z signs of the two cross products show whether the perpendicular lies on the
            // same side as the target; if not, it is flipped.
            if (Mathf.Sign(cross.z * cross2.z) < 0)
            {
                newVec *= -1;
            }
            Vector3 vLastDir = Vector2.Lerp(vForwardDir, newVec, 0.02f).normalized;
            m_OrgDir = vLastDir;
        }

        Vector3 dstPos = transform.position;
        dstPos.x += m_OrgDir.x;
        dstPos.y += m_OrgDir.y;
        m_Owner.Move(dstPos);
    }
}
