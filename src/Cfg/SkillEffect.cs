using UnityEngine;

namespace Cfg
{
	/// <summary>
	/// Row of the buff effect table. The fields are readonly and there is no constructor, so
	/// ordinary code cannot assign them after construction.
	/// </summary>
	public class buffEffect 
	{
		///<summary>
        /// id
        /// </summary>
		public readonly int id;	
		///<summary>
        /// buff类型
        /// </summary>
		public readonly int type;	
		///<summary>
        /// 特效类型
        /// </summary>
		public readonly int effectType;	
		///<summary>
        /// 预设
        /// </summary>
		public readonly string prefab;	
		///<summary>
        /// 持续时间
        /// </summary>
		public readonly float duration;	
		///<summary>
        /// 影响间隔
        /// </summary>
		public readonly float affectInterval;	
		///<summary>
        /// 绑定点
        /// </summary>
		public readonly string bindPoint;	
		///<summary>
        /// 伤害公式ID
        /// </summary>
		public readonly int damageid;	
	}

    /// <summary>
    /// Each helper binds a row type to ICfgHelper. The body is empty, so all behaviour comes from
    /// the base.
    /// </summary>
    public class buffEffectHelper : ICfgHelper<buffEffectHelper, buffEffect>
    {
    }
	/// <summary>
	/// Row of the bullet table. damageid refers to a damage formula.
	/// </summary>
	public class bullet 
	{
		///<summary>
        /// id
        /// </summary>
		public readonly int id;	
		///<summary>
        /// 物体预设
        /// </summary>
		public readonly string prefab;	
		///<summary>
        /// 子弹形式
        /// </summary>
		public readonly int type;	
		///<summary>
        /// 子弹数量
        /// </summary>
		public readonly int num;	
		///<summary>
        /// 生成间隔（秒）
        /// </summary>
		public readonly float spawnInterval;	
		///<summary>
        /// 飞行轨迹
        /// </summary>
		public readonly int flightPath;	
		///<summary>
        /// 飞行速度
        /// </summary>
		public readonly float flightSpeed;	
		///<summary>
        /// 子弹出现后产生伤害的delay时间
        /// </summary>
		public readonly float explosionDelay;	
		///<summary>
        /// 爆炸特效
        /// </summary>
		public readonly string explosionEffect;	
		///<summary>
        /// 伤害范围
        /// </summary>
		public readonly float damageRange;	
		///<summary>
        /// 伤害目标数量
        /// </summary>
		public readonly int targetNum;	
		///<summary>
        /// 伤害公式
        /// </summary>
		public readonly int damageid;	
	}

    public class bulletHelper : ICfgHelper<bulletHelper, bullet>
    {
    }
	/// <summary>
	/// Row of the model table. Each actionN names an animation and actionNHit is its paired hit
	/// value.
	/// </summary>
	public class model 
	{
		///<summary>
        /// id
        /// </summary>
		public readonly int id;	
		///<summary>
        /// 模型预设
        /// </summary>
		public readonly string prefab;	
		///<summary>
        /// 攻击
        /// </summary>
		public readonly string action1;	
		///<summary>
        /// 攻击命中
        /// </summary>
		public readonly float action1Hit;	
		///<summary>
        /// 冲刺
        /// </summary>
		public readonly string action2;	
		///<summary>
        /// 冲刺命中
        /// </summary>
		public readonly float action2Hit;	
		///<summary>
        /// 施法
        /// </summary>
		public readonly string action3;	
		///<summary>
        /// 施法命中
        /// </summary>
		public readonly float action3Hit;	
		///<summary>
        /// 动作4
        /// </summary>
		public readonly string action4;	
		///<summary>
        /// 动作4命中
        /// </summary>
		public readonly float action4Hit;	
	}

    public class modelHelper : ICfgHelper<modelHelper, model>
    {
    }
	/// <summary>
	/// Row of the skill effect table. bulletid, buffID and nextSkill refer to other rows.
	/// targetRange and targetRangeParam give the sector's radius and angle.
	/// </summary>
	public class skillEffect 
	{
		///<summary>
        /// id
        /// </summary>
		public readonly int id;	
		///<summary>
        /// 技能动作
        /// </summary>
		public readonly string skillAction;	
		///<summary>
        /// 特效类型
        /// </summary>
		public readonly int effectType;	
		///<summary>
        /// 施法特效
        /// </summary>
		public readonly string castingEffect;	
		///<summary>
        /// 施法特效绑定点
        /// </summary>
		public readonly string castingBindPoint;	
		///<summary>
        /// 施法特效释放延迟
        /// </summary>
		public readonly float castingEffectDelay;	
		///<summary>
        /// 目标特效
        /// </summary>
		public readonly string targetEffect;	
		///<summary>
        /// 目标特效释放延迟
        /// </summary>
		public readonly float targetEffectDelay;	
		///<summary>
        /// 伤害公式ID
        /// </summary>
		public readonly int damageid;	
		///<summary>
        /// 子弹ID
        /// </summary>
		public readonly int bulletid;	
		///<summary>
        /// buffID
        /// </summary>
		public readonly int buffID;	
		///<summary>
        /// 距离
        /// </summary>
		public readonly float distance;	
		///<summary>
        /// 目标类型
        /// </summary>
		public readonly float targetType;	
		///<summary>
        /// 扇形攻击半径
        /// </summary>
		public readonly float targetRange;	
		///<summary>
        /// 扇形攻击角度
        /// </summary>
		public readonly float targetRangeParam;	
		///<summary>
        /// 目标数量
        /// </summary>
		public readonly int targetNum;	
		///<summary>
        /// 子弹命中特效
        /// </summary>
		public readonly string hitEffect;	
		///<summary>
        /// 下个技能ID
        /// </summary>
		public readonly int nextSkill;	
	}

    public class skillEffectHelper : ICfgHelper<skillEffectHelper, skillEffect>
    {
    }
	/// <summary>
	/// Per-level skill row. param1 to param4 feed the named formula file.
	/// </summary>
	public class skillParams 
	{
		///<summary>
        /// id
        /// </summary>
		public readonly int id;	
		///<summary>
        /// 等级
        /// </summary>
		public readonly int level;	
		///<summary>
        /// 参数1（包括公式里的参数）
        /// </summary>
		public readonly float param1;	
		///<summary>
        /// 参数2（包括公式里的参数）
        /// </summary>
		public readonly float param2;	
		///<summary>
        /// 参数3（包括公式里的参数）
        /// </summary>
		public readonly float param3;	
		///<summary>
        /// 参数4（包括公式里的参数）
        /// </summary>
		public readonly float param4;	
		///<summary>
        /// 公式文件名
        /// </summary>
		public readonly string formulaFile;	
	}

    public class skillParamsHelper : ICfgHelper<skillParamsHelper, skillParams>
    {
    }
}
