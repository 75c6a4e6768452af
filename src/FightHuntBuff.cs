/*
 * Snapshots the owner's HP fraction on activation and counts the rounds after which the owner was
 * the acting role. At the round start where that count equals EffectArgu[0], it heals the owner
 * back up to the snapshot and ends. After every round it also checks whether the owner is dead. If
 * so, it revives the owner with part of its max HP, informs the client and ends.
 */
using GameProto;

namespace HotUpdateScripts
{
    /// <summary>
    /// 猎杀
    /// </summary>
    class FightHuntBuff : FightBuff
    {
        private int count;

        private float percent;

        protected override void AddEventer()
        {
            Register(cfg.Game.FightEventType.AfterRound, OnRoundEnd);
        }


        private void OnRoundEnd(EventChecker checker, ISkill skill)
        {
            // Runs before the target filter, so the revival check happens after every round,
            // whoever acted.
            CheckKill();
            if (!CheckTarget(checker))
                return;
            count++;
        }
        private bool CheckTarget(EventChecker checker)
        {
            return checker.From != null && checker.From.Data.Rid == OwnerRole.Data.Rid;
        }

        private void CheckKill()
        {

            if (OwnerRole.Data.ALive)
                return;
            // Thousandths of max HP: max 1000, EffectArgu[1] 300 and RebirthHpAdd 100 give 400.
            float HpAdd = (OwnerRole.CurrentHealth.MaxValue * (BuffConf.EffectArgu[1] + OwnerRole.Data.RebirthHpAdd.Value)) / 1000f;
            OwnerRole.ReceiveCure(OwnerRole, HpAdd, null);
            OwnerRole.Data.ALive = true;
            ComRebirth comR = new ComRebirth();
            comR.to = OwnerRole.Data.Rid;
            OwnerRole.FightBase.SendCmd(comR); 

            //飘字
            ComModifyHealth comHp = new ComModifyHealth();
            comHp.from = OwnerRole.Data.Rid;
            comHp.to = OwnerRole.Data.Rid;
            comHp.hideDmg = true;
            comHp.num = HpAdd;
            comHp.nhp = OwnerRole.CurrentHealth.Value;
            comHp.mhp = OwnerRole.CurrentHealth.MaxValue;
            OwnerRole.FightBase.SendCmd(comHp);
            float changeV = OwnerRole.Data.RebirthOperateAdd.Value;
            if (changeV > 0)
            {
                ComModifyOperate operate = new ComModifyOperate();
                operate.to = OwnerRole.Data.Rid;
                // Sent as RebirthOperateAdd divided by 10, and only when positive.
                operate.nv = changeV / 10;
                OwnerRole.FightBase.SendCmd(operate);
            }

            End(null);
        }

        public override void OnActivate(float param)
        {
            percent = (float)OwnerRole.CurrentHealth.Value / OwnerRole.CurrentHealth.MaxValue;
            count = 0;
        }

        public override void OnRoundStart()
        {
            if (BuffConf.EffectArgu[0] != count)
                return;

            // Max 1000 with a snapshot of 0.8 targets 800, so at 650 the cure is 150. A gap under
            // 2 ends the buff without healing, and HP at or above the target ends it too.
            float hp = OwnerRole.CurrentHealth.MaxValue * percent;
            int currHp = OwnerRole.CurrentHealth.Value;
            if (currHp < hp)
            {
                float addHp = hp - currHp;
                if (addHp < 2)
                {
                    End(null);
                    return;
                }
                OwnerRole.ReceiveCure(FromRole, addHp);
                ComModifyHealth comHp = new ComModifyHealth();
                comHp.from = FromRole.Data.Rid;
                comHp.to = OwnerRole.Data.Rid;
                comHp.num = addHp;
                comHp.nhp = OwnerRole.CurrentHealth.Value;
                comHp.mhp = OwnerRole.CurrentHealth.MaxValue;
                OwnerRole.FightBase.SendCmd(comHp);
            }

            End(null);

        }
    }
}
