/*
 * Holds one combatant's state: identity and placement values, attribute numbers, configured skill
 * lists, and per-role stores for skills, after-skills, passives and buffs. The parameterless
 * constructor leaves every attribute null and only creates the lists, dictionaries and stores. The
 * copy constructor builds a new role from another by wrapping each source attribute's current
 * Value in a new numeric object and copying the plain fields. The skill dictionaries and the
 * passive and buff stores are not copied, so on a copy they are new objects.
 */
using System.Collections.Generic;

namespace HotUpdateScripts;

public class FightRoleData
{
    /// <summary>
    /// Both constructors leave this true, because the copy constructor does not copy it; a copy
    /// holds true whatever the source holds.
    /// </summary>
    public bool ALive = true;
    /// <summary>
    /// The copy constructor fills this from the source, but the list object is new, so adding or
    /// removing entries on one role leaves the other's list unchanged.
    /// </summary>
    public List<Skill> EquipsSkillInfo = new List<Skill>();
    public string OnlyId;
    public string Name;
    public byte Side;
    public byte Race;
    public byte Pos;
    public int Rid;
    /// <summary>
    /// The copy constructor does not copy this, so a copy holds null here; IsBoss and LastSkillId
    /// likewise keep their defaults of false and 0.
    /// </summary>
    public string UniqueId;
    public int CaptainSkillId;
    public string HeroID;
    public int Level;
    public int Star;
    public bool IsBoss;
    public int MonsterID;

    //战斗属性
    public AttributeNumeric Operate;
    public AttributeNumeric MaxHp;
    /// <summary>
    /// Current HP uses FixedNumeric, while MaxHp and the other attributes use AttributeNumeric; the
    /// copy constructor rebuilds it from Hp.Value like the rest.
    /// </summary>
    public FixedNumeric Hp;
    public AttributeNumeric Atk;
    public AttributeNumeric Def;
    public AttributeNumeric Speed;

    public AttributeNumeric Critical;
    public AttributeNumeric CriticalPower;
    public AttributeNumeric EffectHit;
    public AttributeNumeric EfectResist;
    public AttributeNumeric LostHold;
    public AttributeNumeric UnderStand;
    public AttributeNumeric DamRe;
    public AttributeNumeric CauseDam;
    public AttributeNumeric TreAdd;
    public AttributeNumeric BeTreAdd;
    public int MainSuitSkill;
    public int SubSuitSkill;
    public int LastSkillId;
    //添加元素减免
    public AttributeNumeric IntuitionCauseDam;
    public AttributeNumeric SincereCauseDam;
    public AttributeNumeric EmpathyCauseDam;
    public AttributeNumeric DutyCauseDam;
    public AttributeNumeric IntuitionDamRe;
    public AttributeNumeric SincereDamRe;
    public AttributeNumeric EmpathyDamRe;
    public AttributeNumeric DutyDamRe;

    //目标HP差值额外伤害
    public AttributeNumeric TargetLostHpCritDam;
    public AttributeNumeric TargetLostHpCauseDam;
    public AttributeNumeric TargetCurrentHpCritDam;

    public AttributeNumeric ExtraDmg;
    public AttributeNumeric BeatBackCauseDam;
    public AttributeNumeric SuckBlood;
    public AttributeNumeric RebirthHpAdd;
    public AttributeNumeric RebirthOperateAdd;
    public AttributeNumeric CritDamRe;

    public AttributeNumeric Skill1TreAdd;
    public AttributeNumeric Skill2TreAdd;
    public AttributeNumeric Skill3TreAdd;
    public AttributeNumeric Skill4TreAdd;

    public AttributeNumeric Skill1CritCauseDam;
    public AttributeNumeric Skill2CritCauseDam;
    public AttributeNumeric Skill3CritCauseDam;
    public AttributeNumeric Skill4CritCauseDam;

    public AttributeNumeric Skill1HitAdd;
    public AttributeNumeric Skill2HitAdd;
    public AttributeNumeric Skill3HitAdd;
    public AttributeNumeric Skill4HitAdd;


    public bool Captain = false;
    public List<Skill> SkillsInfo = new List<Skill>();

    /// <summary>
    /// Runtime skill tables keyed by int id. The copy constructor copies neither these dictionaries
    /// nor the passive and buff stores, so a copied role gets newly created ones.
    /// </summary>
    public Dictionary<int, FightSkill> Skills = new Dictionary<int, FightSkill>();

    public Dictionary<int, FightAfterSkill> AfterSkills = new Dictionary<int, FightAfterSkill>();

    public PassiveStore PassiveStore = new PassiveStore();
    public BuffStore BuffStore = new BuffStore();


    /// <summary>
    /// Leaves every attribute field null. Each one must be assigned before this role can be the
    /// source of the copy constructor, because that constructor reads every attribute's Value.
    /// </summary>
    public FightRoleData()
    {
    }

    public FightRoleData(FightRoleData pData)
    {
        // A null source gives a role with the same defaults as the parameterless constructor.
        if (pData != null)
        {
            OnlyId = pData.OnlyId;
            HeroID = pData.HeroID;
            Rid = pData.Rid;
            Name = pData.Name;
            // Each attribute is rebuilt from the source's current Value, so later changes to
            // either role's attribute objects do not reach the other. An attribute left null on
            // the source makes its Value read throw a NullReferenceException.
            MaxHp = new AttributeNumeric(pData.MaxHp.Value);
            Hp = new FixedNumeric(pData.Hp.Value);
            Atk = new AttributeNumeric(pData.Atk.Value);
            Speed = new AttributeNumeric(pData.Speed.Value);
            Operate = new AttributeNumeric(pData.Operate.Value);
            Def = new AttributeNumeric(pData.Def.Value);
            Critical = new AttributeNumeric(pData.Critical.Value);
            CriticalPower = new AttributeNumeric(pData.CriticalPower.Value);
            EffectHit = new AttributeNumeric(pData.EffectHit.Value);
            EfectResist = new AttributeNumeric(pData.EfectResist.Value);
            LostHold = new AttributeNumeric(pData.LostHold.Value);
            UnderStand = new AttributeNumeric(pData.UnderStand.Value);
            DamRe = new AttributeNumeric(pData.DamRe.Value);
            CauseDam = new AttributeNumeric(pData.CauseDam.Value);
            TreAdd = new AttributeNumeric(pData.TreAdd.Value);
            BeTreAdd = new AttributeNumeric(pData.BeTreAdd.Value);

            IntuitionCauseDam = new AttributeNumeric(pData.IntuitionCauseDam.Value);
            SincereCauseDam = new AttributeNumeric(pData.SincereCauseDam.Value);
            EmpathyCauseDam = new AttributeNumeric(pData.EmpathyCauseDam.Value);
            DutyCauseDam = new AttributeNumeric(pData.DutyCauseDam.Value);
            IntuitionDamRe = new AttributeNumeric(pData.IntuitionDamRe.Value);
            SincereDamRe = new AttributeNumeric(pData.SincereDamRe.Value);
            EmpathyDamRe = new AttributeNumeric(pData.EmpathyDamRe.Value);
            DutyDamRe = new AttributeNumeric(pData.DutyDamRe.Value);
            TargetLostHpCritDam = new AttributeNumeric(pData.TargetLostHpCritDam.Value);
            TargetLostHpCauseDam = new AttributeNumeric(pData.TargetLostHpCauseDam.Value);
            TargetCurrentHpCritDam = new AttributeNumeric(pData.TargetCurrentHpCritDam.Value);
            ExtraDmg = new AttributeNumeric(pData.ExtraDmg.Value);
            BeatBackCauseDam = new AttributeNumeric(pData.BeatBackCauseDam.Value);
            SuckBlood = new AttributeNumeric(pData.SuckBlood.Value);
            RebirthHpAdd = new AttributeNumeric(pData.RebirthHpAdd.Value);
            RebirthOperateAdd = new AttributeNumeric(pData.RebirthOperateAdd.Value);
            CritDamRe = new AttributeNumeric(pData.CritDamRe.Value);
            
            Skill1TreAdd = new AttributeNumeric(pData.Skill1TreAdd.Value);
            Skill2TreAdd = new AttributeNumeric(pData.Skill2TreAdd.Value);
            Skill3TreAdd = new AttributeNumeric(pData.Skill3TreAdd.Value);
            Skill4TreAdd = new AttributeNumeric(pData.Skill4TreAdd.Value);
            
            Skill1CritCauseDam = new AttributeNumeric(pData.Skill1CritCauseDam.Value);
            Skill2CritCauseDam = new AttributeNumeric(pData.Skill2CritCauseDam.Value);
            Skill3CritCauseDam = new AttributeNumeric(pData.Skill3CritCauseDam.Value);
            Skill4CritCauseDam = new AttributeNumeric(pData.Skill4CritCauseDam.Value);
            
            Skill1HitAdd = new AttributeNumeric(pData.Skill1HitAdd.Value);
            Skill2HitAdd = new AttributeNumeric(pData.Skill2HitAdd.Value);
            Skill3HitAdd = new AttributeNumeric(pData.Skill3HitAdd.Value);
            Skill4HitAdd = new AttributeNumeric(pData.Skill4HitAdd.Value);
            
            Side = pData.Side;
            Race = pData.Race;
            Pos = pData.Pos;

            Level = pData.Level;
            Star = pData.Star;

            Captain = pData.Captain;
            CaptainSkillId = pData.CaptainSkillId;
            MainSuitSkill = pData.MainSuitSkill;
            SubSuitSkill = pData.SubSuitSkill;
            MonsterID = pData.MonsterID;
            // AddRange appends onto this role's own newly created lists, so the two roles do not
            // share list objects.
            SkillsInfo.AddRange(pData.SkillsInfo);
            EquipsSkillInfo.AddRange(pData.EquipsSkillInfo);
        }
    }
}
