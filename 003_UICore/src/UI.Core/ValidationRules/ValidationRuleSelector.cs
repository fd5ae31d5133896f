/*
 * Applies the rules named in a semicolon-separated string, running them in order and returning the
 * first failure. It returns success when all rules pass or none are named. Fixed names map to
 * dedicated rule classes, while the "length", "mask" and "regex" prefixes carry their argument
 * inside the name. Unknown names pass.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;

namespace UI.Core.ValidationRules
{
    public class ValidationRuleSelector : ValidationRule
    {
        /// <summary>
        /// Length of the "regex" prefix. Substring(5) on "regex^[A-Z]+$" leaves "^[A-Z]+$" in its
        /// original case, because the pattern is taken from the untouched name.
        /// </summary>
        private const short RegexCharAmount = 5;
        /// <summary>
        /// Also validates when the bound target is updated from the source, not only when the user
        /// edits it.
        /// </summary>
        public ValidationRuleSelector() => ValidatesOnTargetUpdated = true;

        public ValidationRuleName ValidationRuleName { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (string.IsNullOrEmpty(ValidationRuleName?.Name))
            {
                return ValidationResult.ValidResult;
            }

            // Empty entries are dropped, so "pin4;;hex" runs two rules and ";;" runs none and
            // passes. A semicolon can therefore never appear inside a regex pattern.
            var ruleNames = ValidationRuleName.Name.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            var result = ValidationResult.ValidResult;
            foreach (var ruleName in ruleNames)
            {
                result = ValidateByName(value, cultureInfo, ruleName);
                if (!result.IsValid)
                {
                    return result;
                }
            }

            return result;
        }
        private static ValidationResult ValidateByName(object value, CultureInfo cultureInfo, string validationRuleName)
        {
            // Fixed names match after trimming and ignoring case, so " PIN4 " selects the
            // four-digit rule. Each call builds a fresh rule instance.
            switch (validationRuleName.Trim().ToLowerInvariant())
            {
                case "hex":
                    return new HexValidationRule().Validate(value, cultureInfo);
                case "mac":
                    return new MacValidationRule().Validate(value, cultureInfo);
                case "pin4":
                    return new Pin4ValidationRule().Validate(value, cultureInfo);
                case "pin4optional":
                    return new Pin4OptionalValidationRule().Validate(value, cultureInfo);
                case "pin8":
                    return new Pin8ValidationRule().Validate(value, cultureInfo);
                case "pin4to8":
                    return new Pin4to8ValidationRule().Validate(value, cultureInfo);
                case "pin4to8optional":
                    return new Pin4to8OptionalValidationRule().Validate(value, cultureInfo);
                case "pin8optional":
                    return new Pin8OptionalValidationRule().Validate(value, cultureInfo);
                case "ibutton":
                    return new IButtonValidationRule().Validate(value, cultureInfo);
                case "phone":
                    return new PhoneValidationRule().Validate(value, cultureInfo);
                case "operator":
                    return new OperatorValidationRule().Validate(value, cultureInfo);
                case "numbers":
                    return new NumbersValidationRule().Validate(value, cultureInfo);
                case "rs485lls":
                    return new RS485LlsValidationRule().Validate(value, cultureInfo);
                case "dallaslls":
                    return new DallasLlsValidationRule().Validate(value, cultureInfo);
                case "vin":
                    return new VinValidationRule().Validate(value, cultureInfo);
                case "yyyymmdd":
                    return new YyyyMmDdValidationRule().Validate(value, cultureInfo);
                case "mmdd":
                    return new MmDdValidationRule().Validate(value, cultureInfo);
                case "hhmm":
                    return new HhMmValidationRule().Validate(value, cultureInfo);
                default:
                {
                    // The prefix checks below use the untrimmed name, so a name with a leading
                    // space falls through to the final pass.
                    if (validationRuleName.ToLowerInvariant().StartsWith("length"))
                    {
                        // All "length", "(" and ")" text is stripped and the rest is split on
                        // commas, so "length(4,8)" gives "4" and "8".
                        var lengthValues = validationRuleName.ToLowerInvariant().Replace("length", "")
                            .Replace("(", "").Replace(")", "").Split(',');
                        var validationResult = lengthValues.Select(lengthValue => new LengthValidationRule
                            {
                                Range = lengthValue
                            }.Validate(value, cultureInfo))
                            .ToList();
                        // The length check fails only when every listed value rejects the input,
                        // so any one accepted length is enough. Success falls through to the final
                        // ValidResult.
                        if (validationResult.All(x => !x.IsValid))
                        {
                            return new ValidationResult(false, string.Format("Length of parameter must be {0} chars", string.Join(",", lengthValues)));
                        }
                    }
                    else if (validationRuleName.ToLowerInvariant().StartsWith("mask"))
                    {
                        // Every "mask" occurrence is removed and the remainder is lowercased, so
                        // "MaskAB" passes "ab" as the mask.
                        return new MaskValidationRule {Mask = validationRuleName.ToLower().Replace("mask", "") }.Validate(value, cultureInfo);
                    }
                    else if (validationRuleName.ToLowerInvariant().StartsWith("regex"))
                    {
                        return new RegexValidationRule { RegexString = validationRuleName.Substring(RegexCharAmount) }.Validate(value, cultureInfo);
                    }
                    // Unrecognised names, and length rules that passed, end here as valid.
                    return ValidationResult.ValidResult;
                }
            }
        }
    }
}
