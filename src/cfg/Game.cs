/*
 * Holds the row classes of the config tables plus the enums and constants the fight logic compares
 * against. Tables fills the row classes from JSON, reading enum columns by name. A property
 * initializer supplies the value whenever its column is missing from a row. SkillPassiveData and
 * FightGlobalEventData share the event-check columns of FightEventCheckData. Several enums give
 * one value more than one name, so names coming from different parts of the logic compare equal.
 * PropertyType borrows AttributeType numbers above 13, so the two enums have to stay aligned.
 */
using System.Collections.Generic;

namespace cfg.Game
{
    public class HeroData
    {
        /// <summary>
        /// Id is the string key of the Hero table; a repeated Id makes loading fail.
        /// </summary>
        public string Id { get; set; }
        public string Name { get; set; } = "";
        /// <summary>
        /// 阵营，见 CampType
        /// </summary>
        public int Race { get; set; }
        /// <summary>
        /// 入场权重
        /// </summary>
        public int Enteranivalue { get; set; }
    }

    public class ChildSkill
    {
        /// <summary>
        /// The list of child skill ids, empty rather than null when the column is absent.
        /// </summary>
        public List<int> Id { get; set; } = new List<int>();
    }

    public class SkillAtkData
    {
        /// <summary>
        /// Id together with Level forms the TbSkillAtk key, so each (Id, Level) pair may occur only
        /// once.
        /// </summary>
        public int Id { get; set; }
        public int Level { get; set; }
        /// <summary>
        /// 见 HotUpdateScripts.SkillType
        /// </summary>
        public int Type { get; set; }
        public int Target { get; set; }
        public string Act { get; set; } = "";
        public int CD { get; set; }
        /// <summary>
        /// Initialized so a row without the column still has a non-null ChildSkill with an empty Id
        /// list.
        /// </summary>
        public ChildSkill ChildSkill { get; set; } = new ChildSkill();
        public List<int> UnavailablePlayTypes { get; set; } = new List<int>();
    }

    public class SkillAfteratkData
    {
        public int Id { get; set; }
        /// <summary>
        /// Read by name, and any alias of a value parses to the same number: "PUSH" and "Damage"
        /// both give 1. Writing a value back out may yield any one of its aliases.
        /// </summary>
        public SkillEffectType Type { get; set; }
        public List<int> Argu { get; set; } = new List<int>();
        /// <summary>
        /// 触发概率（千分比）
        /// </summary>
        public int EmitPR { get; set; } = 1000;
        public int ExecuteCnt { get; set; }
        public bool MustHit { get; set; }
        public int From { get; set; }
        public List<string> Where { get; set; } = new List<string>();
        public string Order { get; set; } = "";
        public int Limit { get; set; }
        public string RevisiCondition { get; set; } = "";
        public string DpsCondition { get; set; } = "";
        public int DpsRevisiType { get; set; }
        public List<int> RevisiParams { get; set; } = new List<int>();
        /// <summary>
        /// FollowSK, SucFollowSK and FailFollowSK are separate id lists, each empty by default.
        /// </summary>
        public List<int> FollowSK { get; set; } = new List<int>();
        public List<int> SucFollowSK { get; set; } = new List<int>();
        public List<int> FailFollowSK { get; set; } = new List<int>();
    }

    public class SkillBuffData
    {
        public int Id { get; set; }
        /// <summary>
        /// Read by name from the JSON, like the other enum columns.
        /// </summary>
        public BuffType BuffType { get; set; }
        /// <summary>
        /// 0 增益，1 控制，2 减益
        /// </summary>
        public int Effect { get; set; }
        public List<int> EffectArgu { get; set; } = new List<int>();
        public string BuffIcon { get; set; } = "";
        public bool RemoveType { get; set; }
        public bool AddEffect { get; set; }
        /// <summary>
        /// BufParNum and OverlayTimes both default to 1 when the column is absent.
        /// </summary>
        public int BufParNum { get; set; } = 1;
        public int OverlayTimes { get; set; } = 1;
        public bool SameID { get; set; }
        /// <summary>
        /// Both lists hold BuffType values read by name.
        /// </summary>
        public List<BuffType> RelyCheckArgu { get; set; } = new List<BuffType>();
        public List<BuffType> CoexistCheckArgu { get; set; } = new List<BuffType>();
    }

    /// <summary>
    /// 被动与全局事件共有的列：监听的事件及其检查条件（EventChecker.Init）
    /// </summary>
    public abstract class FightEventCheckData
    {
        public int Id { get; set; }
        /// <summary>
        /// Any alias name may appear in the data; for example, "CalcDps" and "Damage" both load as
        /// 16.
        /// </summary>
        public FightEventType When { get; set; }
        public List<string> AddCon { get; set; } = new List<string>();
        public string FromCheck { get; set; } = "";
        public string TargetCheck { get; set; } = "";
        public string MainSkillCheck { get; set; } = "";
        public string AfterSkillCheck { get; set; } = "";
        public string BuffCheck { get; set; } = "";
    }

    public class SkillPassiveData : FightEventCheckData
    {
        public string Type { get; set; } = "";
        /// <summary>
        /// Defaults to 1000, the same default EmitPR uses.
        /// </summary>
        public int PasPr { get; set; } = 1000;
        /// <summary>
        /// Defaults to 1 when the column is absent.
        /// </summary>
        public int MaxEmitTimes { get; set; } = 1;
        public List<int> Callback { get; set; } = new List<int>();
    }

    public class FightGlobalEventData : FightEventCheckData
    {
        /// <summary>
        /// Defaults to 1, while LoopTime defaults to 0.
        /// </summary>
        public int Count { get; set; } = 1;
        public int LoopTime { get; set; }
        /// <summary>
        /// 见 EventTypeEnum
        /// </summary>
        public int Execution { get; set; }
        public List<string> Args { get; set; } = new List<string>();
        public string FightEndCheck { get; set; } = "";
    }

    /// <summary>
    /// 阵营
    /// </summary>
    public static class CampType
    {
        /// <summary>
        /// These are const bytes 1 to 4, and HeroData.Race stores one as an int. Const values are
        /// compiled into the code that uses them, so changing one requires rebuilding that code.
        /// </summary>
        public const byte Intuition = 1;
        public const byte SincereL = 2;
        public const byte Empathy = 3;
        public const byte Duty = 4;
    }

    /// <summary>
    /// 角色属性编号（PropertyType 的别名）
    /// </summary>
    public static class RoleAE
    {
        /// <summary>
        /// Evaluates to 12, and Hp below to 13, following any change made in PropertyType.
        /// </summary>
        public const int HpLose = (int)PropertyType.LoseHpPro;
        public const int Hp = (int)PropertyType.HpPro;
    }

    /// <summary>
    /// 子技能效果类型：创建类型、伤害/治疗公式与参数检查中描述同一事物的名字共用一个值
    /// </summary>
    public enum SkillEffectType
    {
        /// <summary>
        /// 0 is what an unset Type holds. Every alias on a line shares that line's number, so a
        /// comparison against any of them matches.
        /// </summary>
        None = 0,
        Damage = 1, SkillDamage = 1, 伤害类 = 1, PUSH = 1,
        Shieldco = 2, HpDddDmg = 2, 没有血量百分比伤害效果 = 2,
        Drop = 3, HpMpPerDmg = 3, 没有血量的伤害 = 3,
        Backsteal = 4, HpDmg = 4, BUFF攻击转嫁 = 4,
        Back = 5, Formula_2 = 5,
        Power = 6, Formula_3 = 6, RemoveBuff = 6,
        Super = 7, FatalDamage = 7, 消耗HP = 7,
        Barrier = 8, Formula_5 = 8, 消耗HP追加伤害 = 8,
        Immobility = 9, MaxDamage = 9, 伤害类型转换 = 9,
        Treatment = 10, SkillCure = 10,
        Hot = 11, Heal = 11, 最大回复干预 = 11,
        Aver = 12,
        OperatePro = 13,
        Buff = 14, AddBuff = 14,
        Buffcd = 15, 多驱散 = 15,
        Cure = 16, 移除堆叠buff = 16,
        Change = 17, 转嫁BUFF给敌方 = 17,
        Passive = 18, 被动技能 = 18,
        ReSkilllcd = 19, 恢复CD状态技能 = 19,
        Actionadd = 20,
        Actiondraw = 21,
        Randbuff = 22, 增益状态更多时回复 = 22,
        Corrosion = 23, 引爆可引爆的BUFF = 23,
        Operate = 24,
        Coagulation = 25, 杀死目标获取BUFF = 25,
        BuffSteal = 26, 偷取BUFF = 26,
        Resurrection = 27,
        ReMaxSkillcd = 28, 施放CD技能 = 28,
        BuffDamage = 29, NumberDmg = 29, 没有血量数值伤害效果 = 29,
        OurBuffChange = 30, 转嫁BUFF给友方 = 30,
        ActionTeamdraw = 31,
        SpecialCure = 32, Conversion = 32,
        Shield = 33,
        TimeCure = 34,
        Random = 35, 伤害阈值降低 = 35,
        Formula_4 = 36, 没有血量的治疗 = 36,
        AddSpecialBuff = 37,
        ChangeEnergy = 38,
        转化buff效果 = 39,
        击杀恢复生命 = 40,
        技能直接克制计算 = 41,
        最小回复干预 = 42,
        取消血量回复效果 = 43,
        恢复血量回复效果 = 44,
        弹珠作用 = 45,
        RebirthByHP = 46,
        移除技能效果 = 47,
        增加技能效果 = 48,
    }

    /// <summary>
    /// buff类型：BuffStore.CreateBuff 以编号创建的类型之外，具名类型取其余的值
    /// </summary>
    public enum BuffType
    {
        /// <summary>
        /// 0 is the value of a BuffType column missing from the data.
        /// </summary>
        None = 0,
        HealthMaximumIncreased = 1,
        Resolveenhancement = 2,
        EnhancedSpellcasting = 3,
        CriticalEnhancement = 4,
        MaximumHealthDecreased = 5,
        ResolveReduction = 6,
        ReduceSpellcasting = 7,
        CriticalWeaken = 8,
        CriticalOffset = 9,
        StateFollowUpDamage = 10,
        coerce = 11,
        Poison = 12,
        ExtraDamage = 13,
        IgnoreFirstDamage = 14,
        Shield = 15,
        Realm = 16,
        DamageReductionProbabilityBuff = 17,
        EquipEffectEnhancement = 18,
        EquipEffectDecrease = 19,
        SkillDamageIncrease = 20,
        SkillDamageReduction = 21,
        //控制：无法行动
        Haste = 22,
        Uncd = 23,
        /// <summary>
        /// Values are not contiguous; 24, 30, 31 and others have no member, and casting such a
        /// number still gives a BuffType that has no name. CantSkill below is the value Program's
        /// Input looks for in the acting role's HasBuffTypes to allow only skills[0].
        /// </summary>
        Freeze = 25,
        Taunt = 26,
        Petrifaction = 27,
        Stop = 28,
        //沉默：只能普攻
        CantSkill = 29,
        //免死
        Feisi = 32,
        Duel = 33,
        Uncdpro = 34,
        //无敌
        BuffShield = 35,
        BuffStateNoCure = 36,
        BuffStateCritSpecialHit = 37,
        BuffPierceImmune = 39,
        Controlbuffimmunity = 43,
        ModifyBuffDuration = 44,
        Buffimmunity = 47,
        Debuffimmunity = 90,
        CalcChainTagetDamage = 94,
    }

    /// <summary>
    /// 战斗事件：buff 监听的名字与 FightEventer.Register 中读相同字段的事件共用一个值
    /// </summary>
    public enum FightEventType
    {
        /// <summary>
        /// Aliases share a number, so a listener registered under HandleDamage and code that raises
        /// CalcDps refer to the same event, 16.
        /// </summary>
        None = 0,
        FightStart = 1,
        RoundStart = 2,
        SkillStart = 3,
        BeforeDamage = 4,
        BeforeBuffAdd = 5,
        BeforeBuffDel = 6,
        BeforeTherapy = 7,
        NormalDmg = 8,
        LostHold = 9,
        CriCal = 10,
        UnderStand = 11,
        CalcDmgEffect = 12,
        LostShield = 13,
        DeathDmg = 14,
        Kill = 15,
        Damage = 16, CalcDps = 16, HandleDamage = 16,
        TherapyEnd = 17,
        BuffEndDel = 18, RemoveBuff = 18,
        BuffEndAdd = 19, AddBuff = 19,
        SkillEnd = 20,
        RoundEnd = 21, AfterRound = 21,
        ShieldEnd = 22,
        CurHpChange = 23, PropertyChange = 23,
        RoleProChange = 24, RoleChange = 24,
        FightEnd = 25,
        WaitInputSkill = 26,
    }

    /// <summary>
    /// 全局事件的执行类型
    /// </summary>
    public enum EventTypeEnum
    {
        /// <summary>
        /// Numbering starts at 1, so default(EventTypeEnum) is 0 and matches no member.
        /// </summary>
        触发教学任务 = 1,
        添加全局Buff = 2,
        触发剧情 = 3,
        援能角色登场 = 4,
        引导 = 5,
    }

    /// <summary>
    /// 战场实时属性（FightProperty.TryGetValue），HP/MaxHP/Crit/CritDmg… 取其所指属性的编号
    /// </summary>
    public enum PropertyType
    {
        /// <summary>
        /// Members 1 to 13 have their own numbers; every member from HP on takes the number of an
        /// AttributeType member.
        /// </summary>
        None = 0,
        MaxHp = 1,
        CurrMaxHp = 2,
        Hp = 3, CurrentHP = 3,
        Atk = 4,
        Def = 5,
        Speed = 6,
        Critical = 7,
        CriticalPower = 8,
        EffectiveHit = 9,
        EfectResist = 10,
        LoseHp = 11,
        LoseHpPro = 12,
        HpPro = 13,
        /// <summary>
        /// HP is 14 and MaxHP is 15, the same numbers as CurrMaxHpAppend and CurrMaxHpPro.
        /// </summary>
        HP = (int)AttributeType.CurrMaxHpAppend,
        MaxHP = (int)AttributeType.CurrMaxHpPro,
        Crit = (int)AttributeType.CriticalBuff,
        /// <summary>
        /// CritDmg, CritDmgAdd and CriticalPowerBuff are all 31, and Crit above is 30.
        /// </summary>
        CritDmg = (int)AttributeType.CriticalPowerBuff, CritDmgAdd = (int)AttributeType.CriticalPowerBuff, CriticalPowerBuff = (int)AttributeType.CriticalPowerBuff,
        EfectResistBuff = (int)AttributeType.EfectResistBuff,
        Operate = (int)AttributeType.OperateBase,
        DamRe = (int)AttributeType.DamRe,
        CauseDam = (int)AttributeType.CauseDam,
        LostHold = (int)AttributeType.LostHold,
        UnderStand = (int)AttributeType.UnderStand,
        /// <summary>
        /// Both names are 59, the number of CritDamRe.
        /// </summary>
        CritDmgDerateValue = (int)AttributeType.CritDamRe, CritDmgDerateAdd = (int)AttributeType.CritDamRe,
    }

    /// <summary>
    /// 角色属性的各分量（FightProperty.Get / TrySetValue），编号接在 PropertyType 之后
    /// </summary>
    public enum AttributeType
    {
        /// <summary>
        /// Starts at 14, right after PropertyType's last own value, HpPro = 13, so the two ranges
        /// never overlap; 40 and 42 are skipped.
        /// </summary>
        CurrMaxHpAppend = 14,
        CurrMaxHpPro = 15,
        TreAdd = 16,
        BeTreAdd = 17,
        AtkAppend = 18,
        AtkPro = 19,
        AtkBuff = 20,
        AtkBuffPro = 21,
        DefAppend = 22,
        DefPro = 23,
        DefBuff = 24,
        DefBuffPro = 25,
        SpeedAppend = 26,
        SpeedPro = 27,
        SpeedBuff = 28,
        SpeedBuffPro = 29,
        CriticalBuff = 30,
        CriticalPowerBuff = 31,
        EffectiveHitBuff = 32,
        EfectResistBuff = 33,
        OperateBase = 34,
        DamRe = 35,
        CauseDam = 36,
        LostHold = 37,
        UnderStand = 38,
        DamAdd = 39,
        CauseDamAdd = 41,
        IntuitionCauseDam = 43,
        SincereCauseDam = 44,
        EmpathyCauseDam = 45,
        DutyCauseDam = 46,
        IntuitionDamRe = 47,
        SincereDamRe = 48,
        EmpathyDamRe = 49,
        DutyDamRe = 50,
        TargetLostHpCritDam = 51,
        TargetLostHpCauseDam = 52,
        TargetCurrentHpCritDam = 53,
        ExtraDmg = 54,
        BeatBackCauseDam = 55,
        SuckBlood = 56,
        RebirthHpAdd = 57,
        RebirthOperateAdd = 58,
        CritDamRe = 59,
        Skill1TreAdd = 60,
        Skill2TreAdd = 61,
        Skill3TreAdd = 62,
        Skill4TreAdd = 63,
        Skill1CritCauseDam = 64,
        Skill2CritCauseDam = 65,
        Skill3CritCauseDam = 66,
        Skill4CritCauseDam = 67,
        Skill1HitAdd = 68,
        Skill2HitAdd = 69,
        Skill3HitAdd = 70,
        Skill4HitAdd = 71,
    }

    /// <summary>
    /// ComMondifyBuff.operate：0 移除，1 修改堆叠数，2 叠加刷新
    /// </summary>
    public enum BuffOpretaType
    {
        /// <summary>
        /// The only member is Add = 3, placed after the raw codes 0 to 2, which have no members.
        /// Since operate is an int, it is compared with (int)BuffOpretaType.Add.
        /// </summary>
        Add = 3,
    }
}
