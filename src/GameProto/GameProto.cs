/*
 * Defines the protobuf-net message contracts shared by the battle logic and its host. The battle
 * setup nests as BattleInfo, then DBBattleFormt formations, then BattleRole entries, then
 * BattleSkill entries. Each command travels as a BattleCmd envelope, and FightCmdUtil.PasreCmd
 * turns its bytes back into one of the Com classes. ComSkillAtk nests ComSkillAfterAtk groups that
 * carry further BattleCmds, so one attack forms a tree of commands. ProtoMember numbers are wire
 * tags: changing or reusing one breaks reading data encoded with the old tags. The console example
 * also reads BattleInfo from JSON, which matches property names rather than tags.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace GameProto
{
    public enum BattleType
    {
        Normal = 0,
        TestAI = 1,
    }

    public enum EffectTipsType
    {
        Success = 0,
        Resist = 1,
        Fail = 2,
        Repeat = 3,
        ImmunityBuff = 4,
        ImmunityDebuff = 5,
        EffectTipsStun = 6,
    }

    /// <summary>
    /// Setup handed to TransferBase.Init; redflist and buleflist each hold one side's formations.
    /// </summary>
    [ProtoContract]
    public class BattleInfo
    {
        [ProtoMember(1)] public string id { get; set; }
        [ProtoMember(2)] public BattleType btype { get; set; }
        [ProtoMember(3)] public int ptype { get; set; }
        /// <summary>
        /// Has no initializer, so it stays null when the input does not set it.
        /// </summary>
        [ProtoMember(4)] public int[] tasks { get; set; }
        /// <summary>
        /// These initializers mean a newly constructed BattleInfo never starts with a null list,
        /// though JSON that sets the property to null explicitly still can.
        /// </summary>
        [ProtoMember(5)] public List<DBBattleFormt> redflist { get; set; } = new List<DBBattleFormt>();
        [ProtoMember(6)] public List<DBBattleFormt> buleflist { get; set; } = new List<DBBattleFormt>();
    }

    [ProtoContract]
    public class DBBattleFormt
    {
        [ProtoMember(1)] public int leadpos { get; set; }
        /// <summary>
        /// team, systeam and backupteam are three separate role lists within one formation, each
        /// empty rather than null on construction.
        /// </summary>
        [ProtoMember(2)] public List<BattleRole> team { get; set; } = new List<BattleRole>();
        [ProtoMember(3)] public List<BattleRole> systeam { get; set; } = new List<BattleRole>();
        [ProtoMember(4)] public List<BattleRole> backupteam { get; set; } = new List<BattleRole>();
    }

    [ProtoContract]
    public class BattleRole
    {
        [ProtoMember(1)] public string heroID { get; set; }
        [ProtoMember(2)] public string oid { get; set; }
        [ProtoMember(3)] public int tid { get; set; }
        [ProtoMember(4)] public int pos { get; set; }
        [ProtoMember(5)] public int lv { get; set; }
        [ProtoMember(6)] public int star { get; set; }
        [ProtoMember(7)] public int currhp { get; set; }
        /// <summary>
        /// Keyed by string name rather than by the numeric PropertyType or AttributeType values.
        /// </summary>
        [ProtoMember(8)] public Dictionary<string, int> property { get; set; } = new Dictionary<string, int>();
        [ProtoMember(9)] public int mainSuitSkill { get; set; }
        [ProtoMember(10)] public int subSuitSkill { get; set; }
        [ProtoMember(11)] public int captainSkill { get; set; }
        [ProtoMember(12)] public int isboos { get; set; }
        [ProtoMember(13)] public int monsterid { get; set; }
        [ProtoMember(14)] public List<BattleSkill> normalSkill { get; set; } = new List<BattleSkill>();
        [ProtoMember(15)] public List<BattleSkill> equipSkill { get; set; } = new List<BattleSkill>();
    }

    [ProtoContract]
    public class BattleSkill
    {
        [ProtoMember(1)] public int skillID { get; set; }
        [ProtoMember(2)] public int skillLv { get; set; }
    }

    /// <summary>
    /// Envelope for every command: index is the sequence number Program prints, cmdtype is a string
    /// tag, and value holds the encoded payload that FightCmdUtil.PasreCmd decodes into a Com
    /// object.
    /// </summary>
    [ProtoContract]
    public class BattleCmd
    {
        [ProtoMember(1)] public uint index { get; set; }
        [ProtoMember(2)] public string cmdtype { get; set; }
        [ProtoMember(3)] public byte[] value { get; set; }
    }

    /// <summary>
    /// Returned by GetStateInfo; Program reports outCmds.Count and inputCmds.Count once the fight
    /// ends, and info holds a BattleInfo alongside them.
    /// </summary>
    [ProtoContract]
    public class BattleStateInfo
    {
        [ProtoMember(1)] public BattleInfo info { get; set; }
        [ProtoMember(2)] public List<BattleCmd> outCmds { get; set; } = new List<BattleCmd>();
        [ProtoMember(3)] public List<BattleCmd> inputCmds { get; set; } = new List<BattleCmd>();
    }

    /// <summary>
    /// Per-skill state carried by ComStartAction and ComSkillCDAction; Program refuses a manual
    /// choice whose entry has cd above 0.
    /// </summary>
    [ProtoContract]
    public class ComSkillInfo
    {
        [ProtoMember(1)] public int skillId { get; set; }
        [ProtoMember(2)] public int lv { get; set; }
        [ProtoMember(3)] public int cd { get; set; }
        [ProtoMember(4)] public int maxCd { get; set; }
        [ProtoMember(5)] public bool showEffect { get; set; }
    }

    /// <summary>
    /// Describe prints each role as tid:heroID, followed by redEntryRid/buleEntryRid.
    /// </summary>
    [ProtoContract]
    public class ComInitFight
    {
        [ProtoMember(1)] public int curWave { get; set; }
        [ProtoMember(2)] public int playType { get; set; }
        [ProtoMember(3)] public List<BattleRole> roles { get; set; } = new List<BattleRole>();
        [ProtoMember(4)] public int redEntryRid { get; set; }
        [ProtoMember(5)] public int buleEntryRid { get; set; }
    }

    /// <summary>
    /// Has no members, so the command type alone carries its meaning and the payload encodes to
    /// zero bytes.
    /// </summary>
    [ProtoContract]
    public class ComStartFight
    {
    }

    [ProtoContract]
    public class ComDeleteRole
    {
        [ProtoMember(1)] public int to { get; set; }
    }

    [ProtoContract]
    public class ComEndFight
    {
        [ProtoMember(1)] public string fightId { get; set; }
        [ProtoMember(2)] public int winSide { get; set; }
        [ProtoMember(3)] public int totalRound { get; set; }
        [ProtoMember(4)] public int RedDeath { get; set; }
        [ProtoMember(5)] public int buleDeath { get; set; }
    }

    /// <summary>
    /// When Program meets this command, skillInfo replaces its skill list, which the next
    /// ComWaitInputSkill is checked against.
    /// </summary>
    [ProtoContract]
    public class ComStartAction
    {
        [ProtoMember(1)] public int from { get; set; }
        [ProtoMember(2)] public int curRound { get; set; }
        [ProtoMember(3)] public int target { get; set; }
        [ProtoMember(4)] public List<ComSkillInfo> skillInfo { get; set; } = new List<ComSkillInfo>();
    }

    [ProtoContract]
    public class ComSkillCDAction
    {
        [ProtoMember(1)] public int from { get; set; }
        [ProtoMember(2)] public List<ComSkillInfo> skillInfo { get; set; } = new List<ComSkillInfo>();
    }

    [ProtoContract]
    public class ComStopAction
    {
        [ProtoMember(1)] public int from { get; set; }
    }

    /// <summary>
    /// Used in both directions: the logic sends it with side and curRound to ask for input, and
    /// Program sends a new one back with either auto set or skillId and target filled in.
    /// </summary>
    [ProtoContract]
    public class ComWaitInputSkill
    {
        [ProtoMember(1)] public int side { get; set; }
        [ProtoMember(2)] public int curRound { get; set; }
        [ProtoMember(3)] public bool auto { get; set; }
        [ProtoMember(4)] public int skillId { get; set; }
        [ProtoMember(5)] public int target { get; set; }
    }

    /// <summary>
    /// comList holds the effects that follow the attack, and Describe prints every nested command
    /// under the attack line.
    /// </summary>
    [ProtoContract]
    public class ComSkillAtk
    {
        [ProtoMember(1)] public int from { get; set; }
        [ProtoMember(2)] public int target { get; set; }
        [ProtoMember(3)] public int skillid { get; set; }
        [ProtoMember(4)] public int lv { get; set; }
        [ProtoMember(5)] public int param { get; set; }
        [ProtoMember(6)] public List<ComSkillAfterAtk> comList { get; set; } = new List<ComSkillAfterAtk>();
    }

    [ProtoContract]
    public class ComSkillAfterAtk
    {
        /// <summary>
        /// Has no initializer, unlike comList below, so it may be null.
        /// </summary>
        [ProtoMember(1)] public int[] target { get; set; }
        [ProtoMember(2)] public List<BattleCmd> comList { get; set; } = new List<BattleCmd>();
    }

    /// <summary>
    /// operate carries the raw codes described on BuffOpretaType, and gid is a long, unlike the int
    /// ids elsewhere.
    /// </summary>
    [ProtoContract]
    public class ComMondifyBuff
    {
        [ProtoMember(1)] public int to { get; set; }
        [ProtoMember(2)] public long gid { get; set; }
        [ProtoMember(3)] public int buffId { get; set; }
        [ProtoMember(4)] public int overlapNum { get; set; }
        [ProtoMember(5)] public int operate { get; set; }
        [ProtoMember(6)] public float param { get; set; }
    }

    [ProtoContract]
    public class ComRebirth
    {
        [ProtoMember(1)] public int to { get; set; }
    }

    /// <summary>
    /// num is a float amount, while nhp and mhp are ints.
    /// </summary>
    [ProtoContract]
    public class ComModifyHealth
    {
        [ProtoMember(1)] public int from { get; set; }
        [ProtoMember(2)] public int to { get; set; }
        [ProtoMember(3)] public float num { get; set; }
        [ProtoMember(4)] public int nhp { get; set; }
        [ProtoMember(5)] public int mhp { get; set; }
        [ProtoMember(6)] public int modifyType { get; set; }
        [ProtoMember(7)] public bool hideDmg { get; set; }
    }

    [ProtoContract]
    public class ComModifyOperate
    {
        [ProtoMember(1)] public int to { get; set; }
        [ProtoMember(2)] public float nv { get; set; }
        [ProtoMember(3)] public bool reset { get; set; }
    }

    [ProtoContract]
    public class ComEffectTips
    {
        [ProtoMember(1)] public int to { get; set; }
        [ProtoMember(2)] public EffectTipsType type { get; set; }
    }

    [ProtoContract]
    public class ComTeachTask
    {
        [ProtoMember(1)] public int id { get; set; }
        [ProtoMember(2)] public int count { get; set; }
    }

    [ProtoContract]
    public class ComStory
    {
        [ProtoMember(1)] public int id { get; set; }
        [ProtoMember(2)] public int storyId { get; set; }
    }

    [ProtoContract]
    public class ComGuide
    {
        [ProtoMember(1)] public int id { get; set; }
        [ProtoMember(2)] public int guideId { get; set; }
    }

    /// <summary>
    /// Describe prints side and each role as tid:heroID.
    /// </summary>
    [ProtoContract]
    public class ComCreateRoles
    {
        [ProtoMember(1)] public int side { get; set; }
        [ProtoMember(2)] public int playType { get; set; }
        [ProtoMember(3)] public List<BattleRole> roles { get; set; } = new List<BattleRole>();
    }

    [ProtoContract]
    public class ComPlayEffect
    {
        [ProtoMember(1)] public string effectName { get; set; }
        [ProtoMember(2)] public int side { get; set; }
    }
}
