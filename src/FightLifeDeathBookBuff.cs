/*
 * Snapshots the owner's HP fraction on activation and counts the rounds after which the owner was
 * the acting role. At any round start where the count equals EffectArgu[0], it heals the owner
 * back up to that snapshot; the buff itself does not end.
 */
using GameProto;

namespace HotUpdateScripts
{
    /// <summary>
    /// 歌生战死薄
    /// </summary>
    class FightLifeDeathBookBuff : FightBuff
    {
        private int count;

        private float percent;

        protected override void AddEventer()
        {
            Register(cfg.Game.FightEventType.AfterRound, OnReceiveEvent);
        }


        //统计回合数
        private void OnReceiveEvent(EventChecker checker, ISkill skill)
        {

            if (!CheckTarget(checker.From))
                return;

            count++;
        }

        private bool CheckTarget(FightRole target)
        {
            if (target == null || target.Data.Rid != OwnerRole.Data.Rid)
                return false;
            return true;
        }

        public override void OnActivate(float param)
        {
            percent = (float)OwnerRole.CurrentHealth.Value / OwnerRole.CurrentHealth.MaxValue;
            count = 0;
        }

        public override void OnRoundStart()
        {
            // The buff keeps counting after it heals, so it matches again only at a round start
            // where the count is still unchanged.
            if (BuffConf.EffectArgu[0] != count)
                return;

            float hp = OwnerRole.CurrentHealth.MaxValue * percent;
            int currHp = OwnerRole.CurrentHealth.Value;
            if (currHp < hp)
            {
                float addHp = hp - currHp;
                // Gaps under 2 HP are skipped; a target of 800.5 at 799 heals nothing.
                if (addHp < 2)
                    return;
                OwnerRole.ReceiveCure(FromRole, addHp);
                ComModifyHealth comHp = new ComModifyHealth();
                comHp.from = FromRole.Data.Rid;
                comHp.to = OwnerRole.Data.Rid;
                comHp.num = addHp;
                comHp.nhp = OwnerRole.CurrentHealth.Value;
                comHp.mhp = OwnerRole.CurrentHealth.MaxValue;
                OwnerRole.FightBase.SendCmd(comHp);
            }
        }
    }
}
