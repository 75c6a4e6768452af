using cfg.Game;

namespace HotUpdateScripts
{
    /// <summary>
    /// None = 0 marks an error value. Hp is pinned to 1 and the remaining members follow in order,
    /// so inserting or reordering a member shifts every later numeric value.
    /// </summary>
    public enum FightBaseProperty
    {
        /// <summary>
        /// 错误
        /// </summary>
        None = 0,
        /// <summary>
        /// 血量
        /// </summary>
        Hp = 1,
        /// <summary>
        /// 攻击力
        /// </summary>
        Atk,
        /// <summary>
        /// 防御力
        /// </summary>
        Def,
        /// <summary>
        /// 血量加成比率
        /// </summary>
        HpPro,
        /// <summary>
        /// 攻击力加成比率
        /// </summary>
        AtkPro,
        /// <summary>
        /// 防御力加成比率
        /// </summary>
        DefPro,
        /// <summary>
        /// 速度
        /// </summary>
        Speed,
        /// <summary>
        /// 暴击
        /// </summary>
        Cri,
        /// <summary>
        /// 爆伤
        /// </summary>
        Cridam,
        /// <summary>
        /// 效果命中
        /// </summary>
        Effhit,
        /// <summary>
        /// 效果抵抗
        /// </summary>
        Effre,
        /// <summary>
        /// 损失
        /// </summary>
        LostHold,
        /// <summary>
        /// 感悟
        /// </summary>
        UnderStand,
        /// <summary>
        /// 伤害减免比例
        /// </summary>
        DamRe,
        /// <summary>
        /// 伤害加成比例
        /// </summary>
        CauseDam,
        /// <summary>
        /// 治疗加成
        /// </summary>
        TreAdd,
        /// <summary>
        /// 受到治疗加成
        /// </summary>
        BeTreAdd,
    }
}
