/*
 * Heals living targets and revives dead ones. A living target gets a cure from
 * FightDps.GetFightCure, surrounded by pre and end heal events, and a health command with the new
 * HP. EffectValue sums what CurrentHealth.Overflow returns for each cure, and Clear resets it. A
 * dead target is revived as in FightRebirthSkill and is also given the next attack turn. Only
 * revived targets report success to DoEffectSK; healed targets always report false.
 */
using cfg.Game;

namespace HotUpdateScripts
{
    /// <summary>
    /// 特殊治疗类
    /// </summary>
    class FightSpecialTreSkill : FightEffectSkill
    {
        public override float EffectValue { get; protected set; }

        public FightSpecialTreSkill(FightRole role, SkillAfteratkData skillConf) : base(role, skillConf) { }

        protected override void DoLogic()
        {
            FightDebug.Log($"特殊治疗类技能执行逻辑...");

            Targets.ForEach(target =>
                {
                    var success=false;
                    if (target.Data.ALive)
                    {
                        var result = FightDps.GetFightCure(this, target);

                        // Overflow is called before ReceiveCure, so it works from health as it
                        // stood before this cure.
                        EffectValue += target.CurrentHealth.Overflow(result.finalTre);

                        OwnerRole.FightBase.Eventer.OnPreTre.Emit(OwnerRole, target, AfterSkillConf.Id, this);

                        target.ReceiveCure(OwnerRole, result.finalTre, this);
                        // The end event is raised through the target's FightBase, while the pre
                        // event uses the owner's.
                        target.FightBase.Eventer.OnTreEnd.Emit(OwnerRole, target, result.finalTre, AfterSkillConf.Id,
                            this);

                        ComModifyHealth comModify = new ComModifyHealth();
                        comModify.from = OwnerRole.Data.Rid;
                        comModify.to = target.Data.Rid;
                        comModify.num = result.finalTre;
                        comModify.nhp = target.CurrentHealth.Value;
                        comModify.mhp = target.CurrentHealth.MaxValue;
                        OwnerRole.FightBase.SendCmd(comModify);
                    }
                    else
                    {
                        int pre = SkillArgs[0];
                        // The HP share is per mille of max value. For example, pre 500 with
                        // RebirthHpAdd 0 on a max of 1200 gives 600.
                        float effect = target.CurrentHealth.MaxValue * (pre+target.Data.RebirthHpAdd.Value) / 1000f;
                        target.ReceiveCure(OwnerRole, effect, this);
                        // The revived role is set as the next attacker before ALive is set to
                        // true.
                        OwnerRole.FightBase.SetNextAtkRole(target);
                        target.Data.ALive = true;
                        ComRebirth comRebirth = new ComRebirth();
                        comRebirth.to = target.Data.Rid;
                        OwnerRole.FightBase.SendCmd(comRebirth);

                        ComModifyHealth comModify = new ComModifyHealth();
                        comModify.from = OwnerRole.Data.Rid;
                        comModify.to = target.Data.Rid;
                        // The revive health command hides the number, unlike the plain heal above.
                        comModify.hideDmg = true;
                        comModify.num = effect;
                        comModify.nhp = target.CurrentHealth.Value;
                        comModify.mhp = target.CurrentHealth.MaxValue;
                        OwnerRole.FightBase.SendCmd(comModify);

                        var opAdd = target.Data.RebirthOperateAdd.Value;
                        if (opAdd > 0)
                        {
                            ComModifyOperate operate = new ComModifyOperate();
                            operate.to = target.Data.Rid;
                            // A positive RebirthOperateAdd is sent divided by 10 as the new action
                            // value.
                            operate.nv = opAdd / 10f;
                            OwnerRole.FightBase.SendCmd(operate);
                        }
                        success=true;
                    }
                    DoEffectSK(success,target);
            });
        }

        public override void Clear()
        {
            base.Clear();
            // Without this reset, EffectValue would keep growing across casts because DoLogic only
            // adds to it.
            EffectValue = 0;
        }
    }
}
