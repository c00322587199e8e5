using FluentValidation;
using Plugin.SailPlay.App.Helpers;

namespace Plugin.SailPlay.App.Validators
{
    /// <summary>
    /// Проверяет, что промокод не пуст и активен в SailPlay для телефона гостя
    /// </summary>
    public class PromocodeValidator : AbstractValidator<string>
    {
        public PromocodeValidator(string phone)
        {
            // Stop makes an empty code fail without a call to SailPlay; every check of a non-empty
            // code sends one request.
            RuleFor(promocode => promocode).Cascade(CascadeMode.Stop).NotEmpty()
                .Must(promocode => PromocodeHelper.CheckPromocode(promocode, phone) == PromocodeHelper.PromocodeStatus.Active);
        }
    }
}
