/*
 * Forwards DeploySkillEffect to the Charactor2D three parents up, so the hierarchy depth must
 * match.
 */
using UnityEngine;

public class SkillAnimatCtrl : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
	
	}

	public void DeploySkillEffect()
	{
		Charactor2D c = transform.parent.parent.parent.GetComponent<Charactor2D>() ;
		
		c.DeploySkillEffect() ;

		return ;
	}
}
