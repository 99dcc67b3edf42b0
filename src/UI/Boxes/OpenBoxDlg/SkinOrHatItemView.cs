/*
 * Presents a vehicle skin or hat won from a box, with an animated bar for its crafting parts.
 * InitSkin and InitHat each stop any running animation, switch to the matching icons and set the
 * name and grade colours. Each then looks up the player's part count for that record in the
 * inventory. The bar starts at the count before this gain, and a coroutine fills it one part at a
 * time. If the total reaches parts_to_craft, the card switches to a full state that copies the
 * name, grade and icons.
 */
using System.Collections;
using StaticData;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Boxes.OpenBoxDlg
{
    public class SkinOrHatItemView : MonoBehaviour
    {
        public Image m_iconSkin;
        public Image m_iconHat;
        public Text m_name;
        public Text m_grade;
        public Text m_partCount;
        public Text m_progressCount;
        /// <summary>
        /// m_oldProgress holds the level before this gain while m_progress animates toward the new
        /// level.
        /// </summary>
        public Image m_oldProgress;
        public Image m_progress;
        public Image m_rays;
        public Image m_pazzleBg;


        /// <summary>
        /// Only one of these two states is shown; both inits return to the cart state and the
        /// coroutine may switch to the full state.
        /// </summary>
        public Transform m_cartState;
        public Transform m_fullState;
        public Text m_fullStateName;

        public Text m_fullStateGrade;
        public Image m_fullStateIconSkin;

        public Image m_fullStateIconHat;

        public void InitSkin(vehicle vehicleRec, int count)
        {
            StopAllCoroutines();
            
            m_iconSkin.gameObject.SetActive(true);
            m_iconHat.gameObject.SetActive(false);
            
            m_fullStateIconSkin.gameObject.SetActive(true);
            m_fullStateIconHat.gameObject.SetActive(false);
            
            m_cartState.gameObject.SetActive(true);
            m_fullState.gameObject.SetActive(false);
            
            m_iconSkin.sprite = LevelObjects.Factory.Instance.GetVehicleSprite(vehicleRec.id.Value);
            m_name.text = vehicleRec.name.Value;
            m_grade.text = LevelObjects.Factory.Instance.m_grades[vehicleRec.grade.Value].m_name;
            m_grade.color = LevelObjects.Factory.Instance.m_grades[vehicleRec.grade.Value].m_color;
            m_rays.color = m_grade.color;
            m_pazzleBg.color = m_rays.color;
            m_partCount.text = count.ToString();

            bool progressExist = false;
            foreach (item r in Reseption.RcClient.Instance.Rc.Items)
            {
                if (!r.vehicle_id.IsNull && r.vehicle_id.Value == vehicleRec.id.Value)
                {
                    progressExist = true;
                    m_progressCount.text = r.count.Value + "/" + vehicleRec.parts_to_craft.Value;

                    // The inventory count already includes the new parts, so subtracting count
                    // gives the old level: 7 held, 3 gained and 10 needed starts the bar at 0.4
                    // and animates it to 0.7.
                    m_oldProgress.fillAmount = (float)(r.count.Value - count)/(float)vehicleRec.parts_to_craft.Value;
                    m_progress.fillAmount = m_oldProgress.fillAmount;

                    StartCoroutine(AnimateProgress(m_oldProgress.fillAmount,
                        (float) r.count.Value/(float) vehicleRec.parts_to_craft.Value, count, r.count.Value - count, vehicleRec.parts_to_craft.Value));
                    break;
                }
            }

            // With no inventory entry the bar animates from zero to count divided by
            // parts_to_craft.
            if (!progressExist)
            {
                m_oldProgress.fillAmount = 0;
                m_progress.fillAmount = 0;

                StartCoroutine(AnimateProgress(0, (float)count/(float)vehicleRec.parts_to_craft.Value, count, 0, vehicleRec.parts_to_craft.Value));
            }
        }

        public void InitHat(custom_item hatRec, int count)
        {
            StopAllCoroutines();
            
            m_iconSkin.gameObject.SetActive(false);
            m_iconHat.gameObject.SetActive(true);
            
            m_fullStateIconSkin.gameObject.SetActive(false);
            m_fullStateIconHat.gameObject.SetActive(true);
            
            m_cartState.gameObject.SetActive(true);
            m_fullState.gameObject.SetActive(false);
            
            // Hat icons come from the factory's hat table indexed by id, while skins use the
            // factory's sprite lookup.
            m_iconHat.sprite = LevelObjects.Factory.Instance.m_hats[hatRec.id.Value].m_icon;
            m_name.text = hatRec.name.Value;
            m_grade.text = LevelObjects.Factory.Instance.m_grades[hatRec.grade.Value].m_name;
            m_grade.color = LevelObjects.Factory.Instance.m_grades[hatRec.grade.Value].m_color;
            m_rays.color = m_grade.color;
            m_pazzleBg.color = m_rays.color;

            m_partCount.text = count.ToString();

            bool progressExist = false;
            foreach (item r in Reseption.RcClient.Instance.Rc.Items)
            {
                if (!r.custom_item_id.IsNull && r.custom_item_id.Value == hatRec.id.Value)
                {
                    progressExist = true;
                    m_progressCount.text = r.count.Value + "/" + hatRec.parts_to_craft.Value;

                    m_oldProgress.fillAmount = (float)(r.count.Value - count)/(float)hatRec.parts_to_craft.Value;
                    m_progress.fillAmount = m_oldProgress.fillAmount;

                    StartCoroutine(AnimateProgress(m_oldProgress.fillAmount,
                        (float)r.count.Value/(float)hatRec.parts_to_craft.Value, count, r.count.Value - count, hatRec.parts_to_craft.Value));
                    break;
                }
            }

            if (!progressExist)
            {
                m_oldProgress.fillAmount = 0;
                m_progress.fillAmount = 0;
                m_progressCount.text = "0/" + hatRec.parts_to_craft.Value;
                StartCoroutine(AnimateProgress(0, (float)count / (float)hatRec.parts_to_craft.Value, count, 0, hatRec.parts_to_craft.Value));
            }
        }


        /// <summary>
        /// Waits one second, then adds one part per tick, with ticks 1/steps seconds apart so the
        /// whole fill takes about one second. With steps 3, oldCount 7 and 10 parts, the bar goes
        /// 0.5, 0.6, 0.7, and the third tick reaches 10/10.
        /// </summary>
        private IEnumerator AnimateProgress(float startProgress, float endProgress, int steps, int oldCount, int parts2Craft)
        {
            yield return new WaitForSeconds(1);
            int step = 0;
            float startTime = Time.time;

            while (true)
            {
                yield return new WaitForSeconds(1/(float)steps);
                step++;
                m_progress.fillAmount = startProgress + ((endProgress - startProgress)/steps)*step;
                m_progressCount.text = (oldCount + step).ToString() + "/" + parts2Craft;

                // Checked before the steps limit, so reaching the craft threshold partway through
                // ends the animation early.
                if (oldCount + step >= parts2Craft)
                {
                    break;
                }

                if (step >= steps)
                {
                    break;
                }
            }

            // Both icon sprites are copied, so whichever of the skin or hat icon is active in the
            // full state shows the right image.
            if (oldCount + step >= parts2Craft)
            {

                
                m_cartState.gameObject.SetActive(false);
                m_fullState.gameObject.SetActive(true);

                m_fullStateName.text = m_name.text;
                m_fullStateGrade.text = m_grade.text;
                m_fullStateGrade.color = m_grade.color;
                m_fullStateIconSkin.sprite = m_iconSkin.sprite;
                m_fullStateIconHat.sprite = m_iconHat.sprite;
            }
            else
            {
                // Otherwise the final values are set directly, so any float drift from the
                // stepwise fill is removed.
                m_progress.fillAmount = endProgress;
                m_progressCount.text = (oldCount + steps).ToString() + "/" + parts2Craft;
            }
        }

    }
}
