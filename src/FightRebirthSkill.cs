/*
 * Revives dead targets with a share of their max HP and sends rebirth and health commands. When
 * RebirthOperateAdd is positive it also sends an action-value command. Targets that are already
 * alive are left alone and report no effect.
 */
using cfg.Game;

namespace HotUpdateScripts
{
    /// <summary>
    /// 复活类技能
    /// </summary>
    class FightRebirthSkill : FightAfterSkill
    {
        public FightRebirthSkill(FightRole role, SkillAfteratkData skillConf) : base(role, skillConf) { }
        protected override void DoLogic()
        {
            FightDebug.Log($"复活类技能执行逻辑...");
            Targets.ForEach(target =>
           {
               var success=false;
               if(!target.Data.ALive){
                   int pre = SkillArgs[0];
                   // The HP share is per mille of max value. For example, pre 300 plus
                   // RebirthHpAdd 100 on a max of 2000 gives 800.
                   float effect = target.CurrentHealth.MaxValue * (pre + target.Data.RebirthHpAdd.Value) / 1000f;
                   // The cure is applied while the target is still marked dead, and ALive is set
                   // only afterwards.
                   target.ReceiveCure(OwnerRole, effect, this);
                   target.Data.ALive = true;
                   ComRebirth comRebirth = new ComRebirth();
                   comRebirth.to=target.Data.Rid;
                   OwnerRole.FightBase.SendCmd(comRebirth);
                   ComModifyHealth comModify = new ComModifyHealth();
                   comModify.from = OwnerRole.Data.Rid;
                   comModify.to = target.Data.Rid;
                   comModify.hideDmg = true;
                   // The health command is sent with hideDmg set and num equal to the revive
                   // amount.
                   comModify.num = effect;
                   comModify.nhp = target.CurrentHealth.Value;
                   comModify.mhp = target.CurrentHealth.MaxValue;
                   OwnerRole.FightBase.SendCmd(comModify);
                   var opAdd = target.Data.RebirthOperateAdd.Value;
                   if (opAdd > 0)
                   {
                       ComModifyOperate operate = new ComModifyOperate();
                       operate.to = target.Data.Rid;
                       // nv is set straight to RebirthOperateAdd / 10, so 250 sends 25.
                       operate.nv = opAdd / 10f;
                       OwnerRole.FightBase.SendCmd(operate);
                   }
                   success=true;
               }
               DoEffectSK(success,target);
           });

        }


    }
}
