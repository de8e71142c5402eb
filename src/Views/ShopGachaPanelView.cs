using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Melsatra;
using QUARENEX.Business;
using QUARENEX.Services;
using UnityEngine;
using UnityEngine.UI;

namespace QUARENEX.Views
{
	/// <summary>
	/// The lucky draw: two ingredient patterns, a bonus item and bonus coins hide among face-down
	/// cards. Each flip uses an attempt; an ingredient is earned once every card of its pattern is
	/// found. When the attempts or the hidden items run out, the rest is revealed and the results
	/// are shown.
	/// </summary>
	public class ShopGachaPanelView : BasePanelView
	{
		// The board is BoardWidth x BoardHeight cards, row by row; both patterns must fit on it
		// side by side.
		const int BoardWidth = 5;
		const int BoardHeight = 5;
		// The pattern and progress lists are grids of this many columns, row by row.
		const int PatternGridWidth = 3;

		public GameObject TilePrefab;
		public Transform TileContainer;

		public List<ShopGachaPatternView> FirstPatternList = new List<ShopGachaPatternView>();
		public List<ShopGachaPatternView> SecondPatternList = new List<ShopGachaPatternView>();
		public List<ShopGachaProgressView> FirstProgressList = new List<ShopGachaProgressView>();
		public List<ShopGachaProgressView> SecondProgressList = new List<ShopGachaProgressView>();

		public Text AttemptCountText;

		public GameObject ResultContainer;
		public List<ShopGachaResultView> ResultViewList = new List<ShopGachaResultView>();

		private List<ShopGachaTileView> _tileList = new List<ShopGachaTileView>();

		private UserShopGacha _userShopGacha;
		private List<GachaItemInfo> _ingredientList;
		private List<int> _foundCountList;
		private int _attemptCount;

		private List<GachaItemInfo> _earnedIngredientList;
		private GachaItemInfo _earnedBonusItem;
		private int _earnedBonusCoin;

		public void Init(UserShopGacha userShopGacha)
		{
			_userShopGacha = userShopGacha;

			// The cards are created once and reused by every draw.
			if (_tileList.Count == 0)
			{
				for (int i = 0; i < BoardWidth * BoardHeight; i++)
				{
					GameObject tile = GameObject.Instantiate(TilePrefab, TileContainer);
					ShopGachaTileView tileView = tile.GetComponent<ShopGachaTileView>();
					tileView.Init();
					_tileList.Add(tileView);
				}
			}

			UserService.UseShopGachaEnergy(userShopGacha);
			UserService.TrackStats(StatsType.ShopGacha, string.Empty, userShopGacha.ShopGachaId.ToString());

			int shopGachaConfigId = 0;
			_ingredientList = UserService.GetGachaIngredientList(userShopGacha.ShopGachaId, ref shopGachaConfigId);
			_foundCountList = _ingredientList.Select(x => 0).ToList();

			_earnedIngredientList = new List<GachaItemInfo>();
			_earnedBonusItem = null;
			_earnedBonusCoin = 0;

			PlaceIngredients();

			ShopGachaBonus shopGachaBonus = UserService.GetShopGachaBonus(userShopGacha.ShopGachaId);
			if (shopGachaBonus != null)
			{
				GetRandomEmptyTile().UpdateShopGachaBonus(new GachaItemInfo
				{
					CurrencyType = shopGachaBonus.CurrencyType,
					CurrencyAmount = UserService.HasDoubleShopGachaBonus() ? shopGachaBonus.CurrencyAmount * 2 : shopGachaBonus.CurrencyAmount
				});
			}

			ShopGachaConfig shopGachaConfig = UserService.ShopGachaConfigList.First(x => x.ShopGachaConfigId == shopGachaConfigId);
			for (int i = 0; i < shopGachaConfig.BonusCoinCount; i++)
			{
				GetRandomEmptyTile().UpdateBonusCoin(shopGachaConfig.BonusCoin);
			}

			for (int i = 0; i < _ingredientList.Count; i++)
			{
				Ingredient ingredient = _ingredientList[i].Ingredient;

				List<ShopGachaPatternView> patternList = i == 0 ? FirstPatternList : SecondPatternList;
				for (int j = 0; j < patternList.Count; j++)
				{
					bool inPattern = j % PatternGridWidth < ingredient.PatternWidth && j / PatternGridWidth < ingredient.PatternHeight;
					patternList[j].Init(inPattern ? ingredient : null);
				}

				List<ShopGachaProgressView> progressList = i == 0 ? FirstProgressList : SecondProgressList;
				for (int j = 0; j < progressList.Count; j++)
				{
					progressList[j].Init(j < ingredient.PatternWidth * ingredient.PatternHeight);
				}
			}

			UpdateAttemptCount(true);

			ResultContainer.SetActive(false);

			// Cards stay locked until the pattern hint dialog is finished; the arrow follows it.
			if (UserService.CheckStartTutorial("PatternHintDialog"))
			{
				StartCoroutine(StartPatternHintArrow());
			}

			RefreshLanguage();
		}

		/// <summary>
		/// Lays both patterns out as whole rectangles on free cards, the larger first. When the
		/// second finds no room, the board is cleared and laid out again.
		/// </summary>
		private void PlaceIngredients()
		{
			bool placed = false;
			while (!placed)
			{
				foreach (ShopGachaTileView tile in _tileList)
				{
					tile.ResetLayout(_userShopGacha.ShopGachaId);
				}

				placed = _ingredientList.All(x => PlacePattern(x));
			}
		}

		private bool PlacePattern(GachaItemInfo gachaItemInfo)
		{
			int width = gachaItemInfo.Ingredient.PatternWidth;
			int height = gachaItemInfo.Ingredient.PatternHeight;

			List<int> startList = new List<int>();
			for (int y = 0; y + height <= BoardHeight; y++)
			{
				for (int x = 0; x + width <= BoardWidth; x++)
				{
					if (IsAreaEmpty(x, y, width, height))
					{
						startList.Add(y * BoardWidth + x);
					}
				}
			}

			if (startList.Count == 0)
			{
				return false;
			}

			int start = startList[SecureRandom.Range(0, startList.Count)];
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					_tileList[start + y * BoardWidth + x].UpdateIngredientInfo(gachaItemInfo.Ingredient, gachaItemInfo.IngredientQuantity);
				}
			}
			return true;
		}

		private bool IsAreaEmpty(int startX, int startY, int width, int height)
		{
			for (int y = startY; y < startY + height; y++)
			{
				for (int x = startX; x < startX + width; x++)
				{
					if (!IsEmpty(_tileList[y * BoardWidth + x]))
					{
						return false;
					}
				}
			}
			return true;
		}

		private bool IsEmpty(ShopGachaTileView tile)
		{
			return tile.Ingredient == null && tile.BonusItem == null && tile.BonusCoin == 0;
		}

		private ShopGachaTileView GetRandomEmptyTile()
		{
			List<ShopGachaTileView> emptyList = _tileList.Where(x => IsEmpty(x)).ToList();
			return emptyList[SecureRandom.Range(0, emptyList.Count)];
		}

		private IEnumerator StartPatternHintArrow()
		{
			while (!UserService.IsTutorialFinished("PatternHintDialog"))
			{
				yield return null;
			}
			UserService.CheckStartTutorial("PatternHintArrow");
		}

		/// <summary>
		/// True while an attempt is left and some item is still face down.
		/// </summary>
		public bool HasAttemptCountAndItem()
		{
			return _attemptCount > 0 && _tileList.Any(x => !x.Shown && !IsEmpty(x));
		}

		/// <summary>
		/// Counts one found card of the ingredient's pattern; the last one earns the ingredient.
		/// </summary>
		public void CheckUnlockIngredient(Ingredient ingredient, int quantity)
		{
			for (int i = 0; i < _ingredientList.Count; i++)
			{
				int patternSize = ingredient.PatternWidth * ingredient.PatternHeight;
				if (_ingredientList[i].Ingredient == ingredient && _foundCountList[i] < patternSize)
				{
					_foundCountList[i]++;

					List<ShopGachaProgressView> progressList = i == 0 ? FirstProgressList : SecondProgressList;
					progressList[_foundCountList[i] - 1].UpdateProgress(true);

					if (_foundCountList[i] == patternSize)
					{
						UserService.EarnIngredient(ingredient.IngredientId, quantity);
						UserService.DiscoverIngredient(ingredient.IngredientId);
						_earnedIngredientList.Add(_ingredientList[i]);
					}
					return;
				}
			}
		}

		public void CheckUnlockShopGachaBonus(GachaItemInfo bonusItem)
		{
			UserService.EarnCurrency(bonusItem.CurrencyType, bonusItem.CurrencyAmount);
			_earnedBonusItem = bonusItem;
		}

		public void CheckUpdateBonusCoin(int amount)
		{
			UserService.EarnCurrency("Coin", amount);
			_earnedBonusCoin += amount;
		}

		/// <summary>
		/// With reset the attempts start over from the gacha's step count; otherwise a flip has
		/// used one, and the draw ends once no attempt or no hidden item is left.
		/// </summary>
		public void UpdateAttemptCount(bool reset)
		{
			if (reset)
			{
				_attemptCount = UserService.GetShopGachaStep(_userShopGacha);
			}
			else
			{
				_attemptCount--;

				if (UserService.IsTutorialStarted("PatternHintArrow"))
				{
					UserService.CheckFinishTutorial("PatternHintArrow");
				}
			}

			AttemptCountText.text = _attemptCount.ToString();

			if (!reset && !HasAttemptCountAndItem())
			{
				FinishDraw();
			}
		}

		/// <summary>
		/// Turns the rest of the cards face up without earning what they hold, then shows the
		/// results a second later.
		/// </summary>
		private void FinishDraw()
		{
			foreach (ShopGachaTileView tile in _tileList)
			{
				if (!tile.Shown)
				{
					tile.PlayShowAnimation();
				}
			}

			if (UserService.CheckStartTutorial("AddStepDialog"))
			{
				int usedStep = UserService.GetShopGachaStep(_userShopGacha) - _attemptCount;
				UserService.TrackStats(StatsType.TutorialShopGachaStepCount, usedStep.ToString());
			}

			Invoke("ShowResult", 1f);
		}

		/// <summary>
		/// The earned ingredients come first, then the bonus item and the bonus coins with the
		/// bonus frame. Result views left over are hidden.
		/// </summary>
		private void ShowResult()
		{
			List<GachaItemInfo> resultList = new List<GachaItemInfo>(_earnedIngredientList);
			int ingredientCount = resultList.Count;

			if (_earnedBonusItem != null)
			{
				resultList.Add(_earnedBonusItem);
			}

			if (_earnedBonusCoin > 0)
			{
				resultList.Add(new GachaItemInfo { CurrencyType = "Coin", CurrencyAmount = _earnedBonusCoin });
			}

			ResultContainer.SetActive(true);

			for (int i = 0; i < ResultViewList.Count; i++)
			{
				ResultViewList[i].Init(i < resultList.Count ? resultList[i] : null, i >= ingredientCount);
			}
		}

		public override void Close()
		{
			UserService.CheckStartTutorial("FinishShopDialog");

			base.Close();
		}

	} // ShopGachaPanelView
} // Views
