/*
 * Moves the owner's buffs of one effect type onto targets, one buff per target in list order.
 * SkillArgs[0] is the effect type and [1] the cap on buffs moved (-1 for no cap). It returns
 * immediately when the owner holds no such buff.
 */
using System.Collections.Generic;
using cfg.Game;

namespace HotUpdateScripts
{
    /// <summary>
    /// 转移buff类技能
    /// </summary>
    class FightShiftBuffSkill : FightAfterSkill
    {

        public FightShiftBuffSkill(FightRole role, SkillAfteratkData skillConf) : base(role, skillConf)
        {
        }

        protected override void DoLogic()
        {
            FightDebug.Log($"ShiftBuff类技能执行逻辑...");
            int effectType = SkillArgs[0];
            int cnt = SkillArgs[1];
            int index = 0;
            List<FightBuff> list = OwnerRole.Data.BuffStore.GetBuffListByFilter(o => o.BuffConf.Effect == effectType);
            if (list.Count == 0)
                return;
            Targets.ForEach(target =>
            {
                var takeeffect=false;
                // index is shared across targets, so with 3 buffs and a cap of 2 the first two
                // targets get one each and later targets get none.
                if ((cnt == -1 || index < cnt) && index < list.Count)
                {
                    FightBuff buff = list[index++];
                    // The add events name the target as both source and receiver.
                    OwnerRole.FightBase.Eventer.OnPreAddBuff.Emit(target, target, buff.BuffConf.Id, AfterSkillConf.Id, this);
                    var result = target.Data.BuffStore.Attach(
                        this, buff.BuffConf.Id
                        , 1000, buff.OverlapNum, buff.AlwaysExist ? -1 : buff.Round, 0, true
                    );
                    var success = result.Item1 == EffectTipsType.Success;
                    // The source buff ends even when Attach fails, and the removal event always
                    // reports true with the owner as both roles.
                    buff.End(this);
                    OwnerRole.FightBase.Eventer.OnAddBuffEnd.Emit(target, target, buff.BuffConf.Id, success,
                        AfterSkillConf.Id, result.Item2, this);
                    OwnerRole.FightBase.Eventer.OnRemoveBuffEnd.Emit(OwnerRole, OwnerRole, buff.BuffConf.Id,true,AfterSkillConf.Id,buff.EffectNum, this);
                    
                    takeeffect=success;
                }
                DoEffectSK(takeeffect,target);
            });
        }

    }
}
