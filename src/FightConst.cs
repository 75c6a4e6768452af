using cfg.Game;

namespace HotUpdateScripts
{
    public enum SkillType
    {
        /// <summary>
        /// 被动触发
        /// </summary>
        PassiveTrigger = 0,
        /// <summary>
        /// 主动 
        /// </summary>
        Normal = 1,
        /// <summary>
        /// 被动
        /// </summary>
        Passive = 2,
        /// <summary>
        /// 队长技能
        /// </summary>
        Captain = 3,
        /// <summary>
        /// 装备技能
        /// </summary>
        Suit = 4,
    }

    /// <summary>
    /// Members after All take consecutive values 1 to 15 in declaration order, so inserting or
    /// reordering a member shifts every later value.
    /// </summary>
    public enum AfterSkillFromType
    {
        All = 0,
        Friend,
        Enemy,
        Self,
        PlayerChoose,
        FriendExceptSelf,
        EnemyExceptChoose,
        FriendExceptChoose,
        TriggerPassiveFrom,
        SourceSkillTarget,
        ExceptSourceSkillTargetFriend,
        ExceptSourceSkillTargetEnemy,
        TriggerPassiveTarget,
        FriendDead,
        FriendIncludeDead,
        LastAttackMe
    }

    public enum EOrderType
    {
        Asc,
        Desc,
    }

    public struct Skill
    {
        //技能id
        public int skillid;
        //技能等级
        public int lv;
    }

    /// <summary>
    /// No member has value 0, so a default FightGroupType matches neither side.
    /// </summary>
    public enum FightGroupType
    {
        //对我方发动的
        Friend = 1,
        //对敌方发动的
        Enemy = 2,
    }

    public enum SkillTargetType
    {
        /// <summary>
        /// 敌方单个活着的
        /// </summary>
        SingleLiveEnemy = 1,
        /// <summary>
        /// 敌方全体活着的
        /// </summary>
        AllLiveEnemy=2,
        /// <summary>
        /// 我方单个活着的
        /// </summary>
        SingleLiveFriend = 3,
        /// <summary>
        /// 我方全体活着的
        /// </summary>
        AllLiveFriend = 4,
        /// <summary>
        /// 我方单个任意的
        /// </summary>
        SingleAnyFriend =5,
        /// <summary>
        /// 我方单个死掉的
        /// </summary>
        SingleDeadFriend = 6
    }

    /// <summary>
    /// Stored as an int in DpsData.modifyType. DmgFormulas cuts LostHold damage by 30%, raises
    /// UnderStand damage by 30% and multiplies CriCal damage by the crit factor.
    /// </summary>
    public enum ModifyHpType
    {
        None = 0,
        LostHold = 1,
        UnderStand = 2,
        CriCal = 3,
    }
}
