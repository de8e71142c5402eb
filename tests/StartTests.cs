/*
 * Checks that a new save starts with fixed coin, gem and diner-level values, and that spending,
 * ingredient gains and tutorial progress survive Restart. It also checks that unpausing credits
 * the time since SignOutTime to gacha energy.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace QUARENEX.Tests
{
	public class StartTests : GameTest
	{
		[Fact]
		public void FreshSaveStartsWithTheConfiguredCurrenciesAndKeepsProgressAcrossARestart()
		{
			Assert.Equal(500, UserService.UserData.UserCoin);
			Assert.Equal(20, UserService.UserData.UserGem);
			Assert.Equal(1, UserService.UserData.DinerLevel);

			// 500 minus 120 leaves the 380 asserted after Restart. The ingredient quantity is read
			// before the gain, so the +2 holds whatever stock the save began with.
			UserService.SpendCoin(120);
			var ingredient = UserService.UserIngredientList.First();
			var quantity = ingredient.Quantity;
			UserService.EarnIngredient(ingredient.IngredientId, 2);
			UserService.CheckStartTutorial("IntroDialog2");
			UserService.CheckFinishTutorial("IntroDialog2");
			Restart();

			Assert.Equal(380, UserService.UserData.UserCoin);
			Assert.Equal(quantity + 2, UserService.UserIngredientList.First(x => x.IngredientId == ingredient.IngredientId).Quantity);
			Assert.True(UserService.IsTutorialFinished("IntroDialog2"));
			// Finishing IntroDialog2 is expected to have started BubbleCookArrow as well.
			Assert.True(UserService.IsTutorialStarted("BubbleCookArrow"));
		}

		[Fact]
		public void ResumingAfterAPauseCatchesUpTheTimeAway()
		{
			var userShopGacha = UserService.GetUserShopGacha(1);
			UserService.UseShopGachaEnergy(userShopGacha);
			EngineLoop.Pause(true);
			// Moving SignOutTime back 700 seconds while paused makes the unpause see 700 seconds
			// away, which must be enough to refill the one spent energy.
			UserService.UserData.SignOutTime = UserService.UserData.SignOutTime.AddSeconds(-700);
			EngineLoop.Pause(false);

			Assert.Equal(userShopGacha.MaxEnergy, userShopGacha.Energy);
		}
	}
}
