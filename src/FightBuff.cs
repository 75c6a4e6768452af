/*
 * Concrete buff that ties a config row to its owner, numbers each instance and reports its removal
 * to the client. OnEnd is reached from the base End after Restore has undone the buff's stat
 * changes. It runs OnPreEnd, raises the shield-end event, sends removal and optional health
 * commands, then drops the buff from the owner's store. The other virtual methods are empty hooks
 * for subclasses.
 */
using cfg.Game;
using GameProto;

namespace HotUpdateScripts
{
    /// <summary>
    /// 战斗buff
    /// </summary>
    public class FightBuff : FightBuffBase
    {
        /// <summary>
        /// Counter shared by all instances; each constructor increments it, so GId values start at
        /// 1 and rise in construction order.
        /// </summary>
        private static long id;

        public SkillBuffData BuffConf;

        public long GId { get; private set; }

        public FightBuff()
        {
            id++;
            GId = id;
        }

        public override void Activate(float param = 0f)
        {
            FightDebug.Log(string.Format("{0}添加buff成功ID={1}类型={2}", OwnerRole.Data.Rid, BuffConf.Id, BuffConf.BuffType));
            base.Activate(param);
        }

        protected virtual void OnPreEnd(ISkill skill)
        {
        }

        protected override void OnEnd(ISkill skill)
        {
            // Runs before removal is sent and before the buff leaves the store, so subclasses can
            // still deal damage or read their state.
            OnPreEnd(skill);
            FightDebug.Log(string.Format("{0} 准备移除Buff：{1}类型={2} ", OwnerRole.Data.UniqueId, BuffConf.Id, BuffConf.BuffType));
            // Fires only for ends not caused by a skill, such as the duration reaching zero, since
            // SetDuration calls End(null).
            if (skill == null && BuffConf.BuffType == BuffType.Shield)
            {
                OwnerRole.FightBase.Eventer.OnShieldEnd.Emit(OwnerRole, BuffConf.Id, this);
            }
            if (!string.IsNullOrEmpty(BuffConf.BuffIcon))
            {
                ComMondifyBuff comRemove = new ComMondifyBuff();
                comRemove.to = OwnerRole.Data.Rid;
                comRemove.gid = GId;
                comRemove.buffId = BuffConf.Id;
                //表示移除
                comRemove.operate = 0;
                OwnerRole.FightBase.SendCmd(comRemove);
                // Nested under the icon check, and it runs after Restore, so it reports health as
                // it stands once this buff's changes are undone.
                if (NeedHpSync())
                {
                    ComModifyHealth comHp = new ComModifyHealth();
                    comHp.to = OwnerRole.Data.Rid;
                    comHp.nhp = OwnerRole.CurrentHealth.Value;
                    comHp.mhp = OwnerRole.CurrentHealth.MaxValue;
                    comHp.hideDmg = true;
                    OwnerRole.FightBase.SendCmd(comHp);
                }
            }
            OwnerRole.Data.BuffStore.RemoveBuff(this);
        }

        public virtual bool NeedHpSync()
        {
            return false;
        }

        public virtual void OnRoundStart()
        {
        }

        public virtual void OnAttackCheck(DpsData dps)
        {
        }

        public virtual void OnBeHitCheck(DpsData dps)
        {
        }

        public virtual void OnReceiveDamage(DpsData dps)
        {
        }

        public virtual void OnTreCheck(TreData data)
        {
        }

        public virtual void OnBeTreCheck(TreData data)
        {
        }

        public virtual void ExecuteLogic(ISkill skill)
        {
        }
    }
}
