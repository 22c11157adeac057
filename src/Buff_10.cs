/*
 * Blinks the main role's power bar, tinted red, while the buff lasts. Start saves the bar's colour
 * and starts the blink coroutine; DestroyMyself restores the colour, shows the bar and stops the
 * coroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Buff_10 : Buff
{
    Charactor2D_My m_pMainRole;
    Coroutine m_pEnergyBarAnim;
    Color m_primColor = Color.white;

    public override void Start()
    {
        base.Start();
        // Other owners leave m_pMainRole null, so no bar is touched here or on removal.
        if(m_Owner is Charactor2D_My)
        {
            m_pMainRole = m_Owner as Charactor2D_My;

            m_primColor = m_pMainRole.m_pPowerContent.color;            
            m_pMainRole.m_pPowerContent.color = Color.red;

            m_pEnergyBarAnim = StartCoroutine(ShowPowerBarAnimation());
        }
    }

    IEnumerator ShowPowerBarAnimation()
    {
        while (true)
        {
            // Each cycle shows the bar for half a second, then hides it for half a second.
            yield return new WaitForSeconds(0.5f);
            m_pMainRole.m_pPower.gameObject.SetActive(false);
            yield return new WaitForSeconds(0.5f);
            m_pMainRole.m_pPower.gameObject.SetActive(true);
        }
    }

    public override void DestroyMyself()
    {
        base.DestroyMyself();
        if (m_pMainRole)
        {
            m_pMainRole.m_pPowerContent.color = m_primColor;
            m_pMainRole.m_pPower.gameObject.SetActive(true);

            if (m_pEnergyBarAnim != null)
                StopCoroutine(m_pEnergyBarAnim);
        }
    }

}
