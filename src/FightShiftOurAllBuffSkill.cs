/*
 * Gathers buffs of one effect type from every role on the owner's side into a single list. It then
 * moves them to targets one per target in gathered order, up to the cap in SkillArgs[1] (-1 for no
 * cap). Unlike FightShiftBuffSkill there is no early return, so an empty list simply gives every
 * target no effect.
 */
using System.Collections.Generic;
using cfg.Game;

namespace HotUpdateScripts
{
    /// <summary>
    /// 转移我方buff类技能
    /// </summary>
    class FightShiftOurAllBuffSkill : FightAfterSkill
    {

        public FightShiftOurAllBuffSkill(FightRole role, SkillAfteratkData skillConf) : base(role, skillConf)
        {
        }

        protected override void DoLogic()
        {
            FightDebug.Log($"ShiftOurAllBuff类技能执行逻辑...");
            int effectType = SkillArgs[0];
            int cnt = SkillArgs[1];
            int index = 0;
            List<FightBuff> list = new List<FightBuff>();
            // Roles are not filtered by alive state; each same-side role's matching buffs are
            // added to the shared list.
            foreach (var role in OwnerRole.FightBase.Roles)
            {
                if (role.Data.Side != OwnerRole.Data.Side)
                    continue;
                role.Data.BuffStore.GetBuffListByFilter(o => o.BuffConf.Effect == effectType, list);
            }
            Targets.ForEach(target =>
            {
                var takeeffect=false;
                if ((cnt == -1 || index < cnt) && index < list.Count)
                {
                    FightBuff buff = list[index++];
                    OwnerRole.FightBase.Eventer.OnPreAddBuff.Emit(OwnerRole, target, buff.BuffConf.Id, AfterSkillConf.Id, this);
                    // The copy keeps stack count and rounds, or -1 for a buff that always exists,
                    // and the original ends even if Attach fails.
                    var result = target.Data.BuffStore.Attach(
                        this, buff.BuffConf.Id
                        , 1000, buff.OverlapNum, buff.AlwaysExist ? -1 : buff.Round, 0, true
                    );
                    var success = result.Item1 == EffectTipsType.Success;
                    buff.End(this);
                    OwnerRole.FightBase.Eventer.OnAddBuffEnd.Emit(OwnerRole, target, buff.BuffConf.Id, success,
                        AfterSkillConf.Id, result.Item2, this);
                    // The removal event names the owner as source and the buff's own holder as
                    // receiver, and reports OverlapNum.
                    OwnerRole.FightBase.Eventer.OnRemoveBuffEnd.Emit(OwnerRole, buff.OwnerRole, buff.BuffConf.Id,true,AfterSkillConf.Id,buff.OverlapNum, this);
                    takeeffect=success;
                }
                DoEffectSK(takeeffect,target);
            });
        }

    }
}
