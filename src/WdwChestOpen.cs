using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Opens a chest: rolls its gold, gems and cards from the chest tables of its type and country,
/// credits them, saves, and shows them one after another.
/// </summary>
public class WdwChestOpen : MonoBehaviour
{
	public Text gGold;
	public Text gGems;
	public GameObject pCard;            // A card shown: its Image gets the card, its first child's Text the amount
	public Transform gCardsContainer;

	private const float kRevealTime = 0.5f;
	private List<GameObject> mShown = new List<GameObject>();

	public void Open(Chest chest)
	{
		gameObject.SetActive(true);
		int type = (int)chest.mType;
		int country = (int)chest.mCountryObtained;

		int gold = Random.Range(Chest.chest_gold_min[type, country], Chest.chest_gold_max[type, country] + 1);
		int gems = Random.Range(Chest.chest_gems_min[type, country], Chest.chest_gems_max[type, country] + 1);
		GameProgress.self.gold += gold;
		GameProgress.self.gems += gems;

		int[] cards = new int[(int)Card.Type.kMaxType];
		for (int i = 0; i < Chest.chest_card_amount[type, country]; i++)
		{
			cards[(int)RollCard()]++;
		}
		// The level hands its card out once: while that card is still hidden.
		Card.Type forced;
		if (Card.forceCardOnLevel.TryGetValue(GameProgress.self.currentLevel, out forced) && CardManager.self.cards[(int)forced].state == Card.State.kHidden)
		{
			cards[(int)forced]++;
		}

		foreach (Transform t in gCardsContainer)
		{
			Destroy(t.gameObject);
		}
		gGold.text = gold.ToString();
		gGems.text = gems.ToString();
		mShown.Clear();
		mShown.Add(gGold.gameObject);
		mShown.Add(gGems.gameObject);
		for (int i = 0; i < cards.Length; i++)
		{
			if (cards[i] > 0)
			{
				Card card = CardManager.self.cards[i];
				card.collected += cards[i];
				if (card.state == Card.State.kHidden)
				{
					card.state = Card.State.kEnabled;
					card.mIsNew = true;
				}
				GameObject shown = Instantiate(pCard, gCardsContainer) as GameObject;
				shown.GetComponent<Image>().sprite = card.GetPowerUpSprite();
				shown.transform.GetChild(0).GetComponent<Text>().text = "X" + cards[i];
				mShown.Add(shown);
			}
		}
		foreach (GameObject go in mShown)
		{
			go.SetActive(false);
		}

		GameNewMainMenu.self.NewsOnBag();
		StartCoroutine(ShowContents());
	}

	/// <summary>
	/// Every card_rarity_probability[n]-th card obtained comes from a higher rarity band, so a chest
	/// of 50 cards holds at least one rare. A band runs from its mTypeFirst* type to the next one.
	/// </summary>
	Card.Type RollCard()
	{
		int n = ++CardManager.self.mObtainedCards;
		Card.Type first = Card.Type.kJumper;
		Card.Type end = Card.mTypeFirstRare;
		if (n % CardManager.card_rarity_probability[2] == 0)
		{
			first = Card.mTypeFirstLegendary;
			end = Card.Type.kMaxType;
		}
		else if (n % CardManager.card_rarity_probability[1] == 0)
		{
			first = Card.mTypeFirstEpic;
			end = Card.mTypeFirstLegendary;
		}
		else if (n % CardManager.card_rarity_probability[0] == 0)
		{
			first = Card.mTypeFirstRare;
			end = Card.mTypeFirstEpic;
		}

		List<Card.Type> types = new List<Card.Type>();
		for (Card.Type t = first; t < end; t++)
		{
			if (Card.typeAvailable[(int)t])
			{
				types.Add(t);
			}
		}
		return types[Random.Range(0, types.Count)];
	}

	IEnumerator ShowContents()
	{
		SoundManager.PlayFX(SoundManager.SFX.ArkOpen);
		// Saved a frame later, once the caller has emptied the slot, restarted the chest or charged the gems.
		yield return null;
		GameProgress.self.Save();
		for (int i = 0; i < mShown.Count; i++)
		{
			yield return new WaitForSeconds(kRevealTime);
			mShown[i].SetActive(true);
			SoundManager.PlayFX(SoundManager.SFX.ArkItem01 + System.Math.Min(i, 5));
			// Gold and gems come first, then the cards.
			if (i > 1)
			{
				SoundManager.PlayFX(SoundManager.SFX.ChestCard);
			}
		}
	}

	public void BtnClose()
	{
		gameObject.SetActive(false);
	}
}
