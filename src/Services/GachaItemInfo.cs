/*
 * Plain data record pairing an ingredient and its quantity with a currency type and amount.
 */
using QUARENEX.Business;
using QUARENEX.Models;
using Melsatra;

namespace QUARENEX.Services
{
    public class GachaItemInfo
    {
		public Ingredient Ingredient;
		public int IngredientQuantity;
		public string CurrencyType;
		public int CurrencyAmount;
    }
}
