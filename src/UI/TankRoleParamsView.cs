/*
 * Shows four stats of a vehicle (hardness, speed, attack speed and damage) as filled bars and
 * numbers, each compared with a second vehicle. Callers set CurrVehicle and DiffVehicle, then call
 * UpdateView. UpdateDiff draws the add or subtract overlay and the signed difference for each
 * stat, and a gold multiplier badge appears when the current vehicle has one.
 */
using UnityEngine;
using Core;

namespace UI
{
    public class TankRoleParamsView : MonoBehaviour
    {
        public StaticData.vehicle CurrVehicle { get; set; }
        public StaticData.vehicle DiffVehicle { get; set; }

        public UnityEngine.UI.Image m_rpHpFill;
        public UnityEngine.UI.Image m_rpHpFillAdd;
        public UnityEngine.UI.Image m_rpHpFillSub;
        public UnityEngine.UI.Text m_rpHpValue;
        public UnityEngine.UI.Text m_rpHpValueAdd;

        public UnityEngine.UI.Image m_rpSpeedFill;
        public UnityEngine.UI.Image m_rpSpeedFillAdd;
        public UnityEngine.UI.Image m_rpSpeedFillSub;
        public UnityEngine.UI.Text m_rpSpeedValue;
        public UnityEngine.UI.Text m_rpSpeedValueAdd;

        public UnityEngine.UI.Image m_rpAttackSpeedFill;
        public UnityEngine.UI.Image m_rpAttackSpeedFillAdd;
        public UnityEngine.UI.Image m_rpAttackSpeedFillSub;
        public UnityEngine.UI.Text m_rpAttackSpeedValue;
        public UnityEngine.UI.Text m_rpAttackSpeedValueAdd;

        public UnityEngine.UI.Image m_rpDamageFill;
        public UnityEngine.UI.Image m_rpDamageFillAdd;
        public UnityEngine.UI.Image m_rpDamageFillSub;
        public UnityEngine.UI.Text m_rpDamageValue;
        public UnityEngine.UI.Text m_rpDamageValueAdd;

        public UnityEngine.UI.Text m_bonusX;
        public Transform m_bonusView;

        void Start()
        {
        }

        /// <summary>
        /// fNormVal is the compared vehicle's normalized value, and iVal is the current value minus
        /// the compared one. A gain shows the sub overlay filled to 1 - fNormVal with green
        /// "+iVal". A loss shows the add overlay filled to fNormVal with red "-" and the magnitude.
        /// Equal values hide all three elements.
        /// </summary>
        void UpdateDiff(UnityEngine.UI.Image fillAdd, UnityEngine.UI.Image fillSub, UnityEngine.UI.Text addText, float fNormVal, int iVal)
        {
            if (iVal > 0)
            {
                fillAdd.gameObject.SetActive(false);
                fillSub.gameObject.SetActive(true);
                addText.gameObject.SetActive(true);
                fillSub.fillAmount = 1.0f - fNormVal;
                addText.text = "+" + iVal.ToString();
                addText.color = UnityEngine.Color.green;
            }
            else if (iVal < 0)
            {
                fillAdd.gameObject.SetActive(true);
                fillSub.gameObject.SetActive(false);
                addText.gameObject.SetActive(true);
                fillAdd.fillAmount = fNormVal;
                addText.text = "-" + (-iVal).ToString();
                addText.color = UnityEngine.Color.red;
            }
            else
            {
                fillAdd.gameObject.SetActive(false);
                fillSub.gameObject.SetActive(false);
                addText.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// CurrVehicle and DiffVehicle must both be set first. Passing the same vehicle for both
        /// makes every difference 0, which hides all overlays.
        /// </summary>
        public void UpdateView()
        {
            // Bars are normalized by fixed maxima, 5000 for hardness and 200 for the other stats,
            // so damage 150 fills 0.75. Image.fillAmount clamps to 0..1, so values above the
            // maximum show a full bar.
            m_rpHpFill.fillAmount = CurrVehicle.hardness.Value / 5000.0f;
            m_rpHpValue.text = CurrVehicle.hardness.Value.ToString();

            m_rpDamageFill.fillAmount = CurrVehicle.damage.Value / 200.0f;
            m_rpDamageValue.text = CurrVehicle.damage.Value.ToString();

            m_rpSpeedFill.fillAmount = CurrVehicle.speed.Value / 200.0f;
            m_rpSpeedValue.text = CurrVehicle.speed.Value.ToString();

            m_rpAttackSpeedFill.fillAmount = CurrVehicle.attackspeed.Value / 200.0f;
            m_rpAttackSpeedValue.text = CurrVehicle.attackspeed.Value.ToString();

            // Differences are current minus compared: speed 120 against 100 gives green +20, and
            // 80 against 100 gives red -20.
            int parHpDif = CurrVehicle.hardness.Value - DiffVehicle.hardness.Value;
            int parSpeedDiff = CurrVehicle.speed.Value - DiffVehicle.speed.Value;
            int parAttSpeedDiff = CurrVehicle.attackspeed.Value - DiffVehicle.attackspeed.Value;
            int parDamDiff = CurrVehicle.damage.Value - DiffVehicle.damage.Value;

            // The compared value is normalized with the same maxima as the main bars, so the
            // overlay fill uses the same scale.
            UpdateDiff(m_rpHpFillAdd, m_rpHpFillSub, m_rpHpValueAdd, DiffVehicle.hardness.Value / 5000.0f, parHpDif);
            UpdateDiff(m_rpSpeedFillAdd, m_rpSpeedFillSub, m_rpSpeedValueAdd, DiffVehicle.speed.Value / 200.0f, parSpeedDiff);
            UpdateDiff(m_rpAttackSpeedFillAdd, m_rpAttackSpeedFillSub, m_rpAttackSpeedValueAdd, DiffVehicle.attackspeed.Value / 200.0f, parAttSpeedDiff);
            UpdateDiff(m_rpDamageFillAdd, m_rpDamageFillSub, m_rpDamageValueAdd, DiffVehicle.damage.Value / 200.0f, parDamDiff);

            // A null gold_mult hides the bonus badge; otherwise the badge shows "x" followed by
            // the multiplier.
            if (CurrVehicle.gold_mult != null)
            {
                m_bonusX.text = "x" + CurrVehicle.gold_mult.Value.ToString();
                m_bonusView.gameObject.SetActive(true);
            }
            else
            {
                m_bonusView.gameObject.SetActive(false);
            }
        }
    }
}
