/*
 * Requests special offers on start and, when the response arrives, shows the window for the first
 * offer of type 0 and starts a once-per-second coroutine. Each tick re-reads the client's offer
 * list, hides the window and stops when no type-0 offer remains or its time has run out, and
 * otherwise refreshes the name and countdown.
 */
using Core;
using MMO.Client.Unity.Operations;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class ShopBtnWithOffer : MonoBehaviour
	{
		public Transform m_offerWnd;
		public Text m_offerName;
		public Text m_timer;

		void Start()
		{
			// Stays hidden until a response shows that an offer exists.
			m_offerWnd.gameObject.SetActive(false);
			Cl2Rc_GetSpecialOffers.SendRequest(Reseption.RcClient.Instance.Rc, Responce_Offers);
		}

		private void Responce_Offers(MMO.Common.IOperationHandler handler, MMO.Common.EOpRet retCode)
		{
			MMO.Client.Unity.Reseption.SpecialOffersSvInfo offers = Reseption.RcClient.Instance.Rc.SpecialOffers;
			if (null != offers)
			{
				foreach (var offer in offers.m_offersInfo)
				{
					if (offer.m_type == 0)
					{
						m_offerWnd.gameObject.SetActive(true);
						m_offerName.text = offer.m_name;
						m_timer.text = Game.Time2Str(offer.m_sec2End);
						StartCoroutine(UpdateTimer());
						break;
					}
				}
			}
		}

		private IEnumerator UpdateTimer()
		{
			while (true)
			{
				yield return new WaitForSeconds(1.0f);

				MMO.Common.Operations.SSpecialOfferInfo findOffer = null;
				MMO.Client.Unity.Reseption.SpecialOffersSvInfo info = Reseption.RcClient.Instance.Rc.SpecialOffers;
				if (null != info)
				{
					foreach (var offer in info.m_offersInfo)
					{
						if (offer.m_type == 0)
						{
							findOffer = offer;
							break;
						}
					}
				}

				if (null == findOffer)
				{
					m_offerWnd.gameObject.SetActive(false);
					break;
				}

				// Remaining time is m_sec2End minus seconds since m_receiveTime; e.g. 120 at
				// receipt and 125 seconds later gives -5, so the window hides.
				if ((findOffer.m_sec2End - (Time.time - info.m_receiveTime)) < 0.0f) //выключаем если триггер выключится!
				{
					m_offerWnd.gameObject.SetActive(false);
					break;
				}

				m_offerWnd.gameObject.SetActive(true);
				m_offerName.text = findOffer.m_name;
				m_timer.text = Game.Time2Str(findOffer.m_sec2End - (int)(Time.time - info.m_receiveTime));
			}
		}
	}
}
