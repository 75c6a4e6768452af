/*
 * Holds the numbers for one damage or healing event between two FightRoles. IDps names the source
 * and the target, DpsData carries the damage values and their modifiers, and TreData carries the
 * healing values and their modifiers.
 */
using GameProto;

namespace HotUpdateScripts
{    
    public class IDps
    {
        public FightRole from;
        public FightRole to;
    }

    public class DpsData : IDps
    {
        public AttributeNumeric ignoreDef = new AttributeNumeric(0);
        public AttributeNumeric finalIgnoreDef = new AttributeNumeric(0);
        public float dmgType;
        public float dmg;
        public float baseDmg;
        public int modifyType;
        public ISkill skillLog;
        /// <summary>
        /// dmgAdd and finalDmgAdd start at 1000, while ignoreDef, finalIgnoreDef and CriCalDmgAdd
        /// start at 0.
        /// </summary>
        public AttributeNumeric dmgAdd = new AttributeNumeric(1000);
        public AttributeNumeric finalDmgAdd = new AttributeNumeric(1000);
        public AttributeNumeric CriCalDmgAdd = new AttributeNumeric(0);
        public float finalDmg;

        /// <summary>
        /// Each new DpsData gets the same coef default, and MaxDmg and MinHp both start at 0.
        /// </summary>
        public float coef = 3.16f;
        public float MaxDmg = 0;
        public float MinHp = 0;
    }

    public class TreData : IDps
    {
        public AttributeNumeric treAdd = new AttributeNumeric(1000); //治疗加成概率
        public AttributeNumeric beTreAdd = new AttributeNumeric(1000); //受到治疗加成
        public AttributeNumeric finalTreAdd = new AttributeNumeric(1000); //最终治疗加成
        public ISkill skillLog;
        public float baseTre;
        public float finalTre;
    }
}
