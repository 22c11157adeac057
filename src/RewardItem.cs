/*
 * Scatters a pickup around a spawn point described by a RewardItemVO, and heals a character whose
 * AttackBox touches it. Setting Vo starts everything: Refresh picks a stop radius, schedules
 * destruction after LIFE_TIME seconds and calls Init. Init places the item and sets its drift
 * velocity, and Update then moves it. Full-circle spreads stop once they are farther than the
 * radius from the start point.
 */
using UnityEngine;
using DG.Tweening;

public class RewardItem : MonoBehaviour {
    public static float LIFE_TIME = 20;

    private RewardItemVO vo;
    public RewardItemVO Vo {
        get {
            return vo;
        }
        set {
            vo = value;
            Refresh();
        }
    }

    void Refresh() {
        // An angle within 1° of 360 gives a base radius of 2, otherwise 1, and a random 0–1 is
        // added.
        m_fRadius = Mathf.Abs(vo.Angle - 360) < 1 ? 2 : 1;
        m_fRadius += Random.value;
        Invoke("DestroyAtTime", LIFE_TIME);
        Init();
    }
    void Init() {
        float fAngle = Random.value * vo.Angle - vo.Angle / 2;
        // For cones, Random.Range(-1,1) yields -1 or 0, and Sign(0) is 1, so the sign is ±1. The
        // offset's size runs from 45 to 45+(Angle-90)/2, e.g. 45–90 for 180°.
        if (vo.Angle < 360) {
            var sign = Mathf.Sign(Random.Range(-1, 1));
            fAngle = (Random.value * (vo.Angle - 90) / 2 + 45) * sign;
        }
        float angle = GameUtil.FromToAngle(Vector3.right, vo.Direction) + fAngle;
        //angle 是钱往哪个方向飞， 加180 看着反一点, 还可以加随机值
        angle += 180;
        float fRAngle = angle * Mathf.Deg2Rad;
        speed = Vector3.zero;
        speed.x = Mathf.Cos(fRAngle);
        speed.y = Mathf.Sin(fRAngle);
        // The unit direction is scaled to a speed between 0.5 and 1.5.
        speed *= (Random.value * 1 + 0.5f);

        float distance;
        if (vo.Angle >= 360) {
            distance = 3 + Random.value * 2;
            distance += vo.halfLength;
        } else {
            distance = vo.halfLength + Random.value * 2;
        }
        Vector3 dir = new Vector3(Mathf.Cos(fRAngle), Mathf.Sin(fRAngle)) * distance;

        Vector3 endPos = vo.pos + dir;
        transform.position = endPos;
        // The item starts already moved out by distance, and Update measures its drift from this
        // point.
        startPos = endPos;
        // A reward value of 0 gives scale 0.5 and 5 or more gives 2; e.g. 2 gives 0.5+1.5×0.4 =
        // 1.1.
        var scale = Mathf.Lerp(0.5f, 2, vo.RewardValue / 5f);
        scale = Mathf.Clamp(scale, 0.5f, 2);
        transform.localScale = Vector3.one * scale;
    }
    float m_fRadius;
    Vector3 startPos;
    Vector3 speed;
    protected void Update() {
        if (speed == Vector3.zero) {
            return;
        }
        transform.position += speed * Time.deltaTime;

        // Only full-circle rewards stop; cone rewards keep moving until picked up or destroyed.
        if (vo.Angle >= 360 && Vector3.Distance(transform.position, startPos) > m_fRadius) {
            speed = Vector3.zero;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.name != "AttackBox") return;
        var role = other.GetComponentInParent<Charactor2D>();
        if (!role) return;
        if (role.m_bIsProtected) return;
        // The null attacker means no OnHit or OnKill is called, and the new hp is the current hp
        // plus the reward.
        role.AddHp(vo.RewardValue, null, role.m_nHp + vo.RewardValue);
        Destroy(gameObject);
        CancelInvoke("DestroyAtTime");
    }
    void DestroyAtTime() {
        Destroy(this.gameObject);
    }
}
