/*
 * Attaches a buff to each target, with a strength computed from the buff config's EffectArgu list.
 * SkillArgs is read by position: [0] is an effect value to look for on the target, [1] a per-mille
 * bonus, and [2] the buff id. Items [3] and [4] go to Attach, along with the round count that
 * FightArgu.GetBuffDuration derives from [5]. For each target the pre-add event fires, the
 * strength is summed and raised if the target already holds a buff with that effect, then Attach
 * runs and the end event reports whether it succeeded.
 */
using cfg.Game;

namespace HotUpdateScripts
{
    /// <summary>
    /// 加护盾类
    /// </summary>
    class FightAddShieldBuffSkill : FightAfterSkill
    {

        public FightAddShieldBuffSkill(FightRole role, SkillAfteratkData skillConf) : base(role, skillConf) { }

        protected override void DoLogic()
        {
            FightDebug.Log($"AddBuff类技能执行逻辑...");
            var buffEffect = SkillArgs[0];
            var buffPre = SkillArgs[1];
            var id = SkillArgs[2];
            var buffConf = OwnerRole.FightBase.GetSkillConfig(id) as SkillBuffData;
            int randVal = SkillArgs[3];
            int numVal = SkillArgs[4];
            int round = FightArgu.GetBuffDuration(OwnerRole, buffConf.Effect, SkillArgs[5]);
            Targets.ForEach(target =>
            {
                OwnerRole.FightBase.Eventer.OnPreAddBuff.Emit(OwnerRole, target, buffConf.Id, AfterSkillConf.Id, this);
                var effect = 0f;
                var effs = buffConf.EffectArgu;
                // EffectArgu is read in triples (type, tp, pro). Type 1 reads property tp from the
                // target and any other type reads it from the owner, and the value is scaled by
                // pro per mille. For example, (1, tp, 500) with a target value of 2000 adds 1000.
                // A property that TryGetValue cannot resolve adds nothing.
                for (int i = 0; i < effs.Count;)
                {
                    int type = effs[i++];
                    int tp = effs[i++];
                    int pro = effs[i];
                    FightRole role = type == 1 ? target : OwnerRole;
                    if (FightProperty.TryGetValue(role, tp, out var value))
                        effect += value * pro / 1000f;
                    i++;
                }
                var has = false;
                target.Data.BuffStore.ForEach(buff =>
                {
                    if (buff.BuffConf.Effect == buffEffect)
                        has = true;
                });
                // For example, with a matching buff already present and buffPre 200, an effect of
                // 1000 is attached as 1200.
                var attachResult = target.Data.BuffStore.Attach(this, id, randVal, numVal, round, has ? effect * (1 + buffPre / 1000f) : effect);
                var success = attachResult.Item1 == EffectTipsType.Success;
                OwnerRole.FightBase.Eventer.OnAddBuffEnd.Emit(OwnerRole, target, buffConf.Id,
                    success, AfterSkillConf.Id, attachResult.Item2, this);
                DoEffectSK(success,target);
            });
        }

    }
}
