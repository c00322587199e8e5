using System;
using FluentValidation;

namespace Plugin.SailPlay.App.Validators
{
    /// <summary>
    /// Проверяет, что отсканированный текст - ссылка http или https
    /// </summary>
    public class BonusLinkValidator : AbstractValidator<string>
    {
        public BonusLinkValidator()
        {
            // Accepts only absolute http or https URIs; relative links and other schemes are
            // rejected.
            RuleFor(link => link).Must(link => Uri.TryCreate(link, UriKind.Absolute, out var uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps));
        }
    }
}
