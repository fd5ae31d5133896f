/*
 * Bindable password-change form that validates in two ways. IsValid returns one Result for the
 * whole form, while the IDataErrorInfo indexer returns per-field messages for the UI as fields
 * change. Both use CheckInput, which allows letters and digits only and needs at least six
 * characters. The indexer also stores its latest message in Error, so Error reflects the last
 * field checked, not the whole form.
 */
using System;
using System.Linq;
using Teltonika.Functional;
using WPF.Base;

namespace UI.Core.Communication.Models
{
    public class PasswordModel : Model, System.ComponentModel.IDataErrorInfo
    {
        private string _currentPassword;

        public string CurrentPassword
        {
            get => _currentPassword;
            set => SetProperty(ref _currentPassword, value);
        }

        private string _newPassword;

        public string NewPassword
        {
            get => _newPassword;
            set => SetProperty(ref _newPassword, value);
        }

        private string _newPasswordRepeat;

        public string NewPasswordRepeat
        {
            get => _newPasswordRepeat;
            set => SetProperty(ref _newPasswordRepeat, value);
        }

        /// <summary>
        /// Clears through the property setters, so SetProperty runs for each field, not just the
        /// backing fields.
        /// </summary>
        public void Reset()
        {
            CurrentPassword = string.Empty;
            NewPassword = string.Empty;
            NewPasswordRepeat = string.Empty;
        }

        /// <summary>
        /// Checks run in order: the three emptiness tests, then CheckInput on NewPassword, then the
        /// match. The first failure is returned. CurrentPassword is only checked for emptiness
        /// here. Example: NewPassword "abc12" fails as too short before the match is compared.
        /// </summary>
        public Result IsValid()
        {
            if (string.IsNullOrEmpty(CurrentPassword))
            {
                return Result.Fail("CurrentPassword is empty");
            }

            if (string.IsNullOrEmpty(NewPassword))
            {
                return Result.Fail("NewPassword is empty");
            }

            if (string.IsNullOrEmpty(NewPasswordRepeat))
            {
                return Result.Fail("NewPasswordRepeat is empty");
            }

            var result = CheckInput(NewPassword);
            if (result.IsFailure)
            {
                return result;
            }

            if (!NewPassword.Equals(NewPasswordRepeat))
            {
                return Result.Fail("Passwords does not match");
            }
            
            return Result.Ok();
        }



        /// <summary>
        /// Called per bound property name, and null means no error. Empty fields return null so an
        /// untouched form shows no messages.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (string.Equals(columnName, nameof(CurrentPassword), StringComparison.Ordinal))
                {
                    if (string.IsNullOrEmpty(CurrentPassword))
                    {
                        return null;
                    }

                    var result = CheckInput(CurrentPassword);
                    if (result.IsFailure)
                    {
                        Error = result.Error;
                        return Error;
                    }
                    Error = default;
                    return Error;

                }
                if (string.Equals(columnName, nameof(NewPassword), StringComparison.Ordinal))
                {
                    if (string.IsNullOrEmpty(NewPassword))
                    {
                        return null;
                    }

                    var result = CheckInput(NewPassword);
                    if (result.IsFailure)
                    {
                        Error = result.Error;
                        return Error;
                    }

                    // A valid NewPassword still reports an error while the repeat is empty or
                    // different, so a mismatch shows on both fields.
                    if (string.IsNullOrEmpty(NewPasswordRepeat))
                    {
                        Error = "Enter repeat password";
                        return Error;
                    }
                    if (!NewPassword.Equals(NewPasswordRepeat))
                    {
                        Error = "Passwords does not match";
                        return Error;
                    }
                    Error = default;
                    return Error;
                    
                }
                if (string.Equals(columnName, nameof(NewPasswordRepeat), StringComparison.Ordinal))
                {
                    if (string.IsNullOrEmpty(NewPasswordRepeat))
                    {
                        return null;
                    }

                    var result = CheckInput(NewPasswordRepeat);
                    if (result.IsFailure)
                    {
                        Error = result.Error;
                        return Error;
                    }

                    if (string.IsNullOrEmpty(NewPassword))
                    {
                        Error = "Please enter new password";
                        return Error;
                    }
                    if (!NewPasswordRepeat.Equals(NewPassword))
                    {
                        Error = "Passwords does not match";
                        return Error;
                    }
                    // Raising a change for NewPassword makes bindings re-ask the indexer for it.
                    // Its mismatch message then clears once the repeat matches.
                    OnPropertyChanged(nameof(NewPassword));
                    Error = default;
                    return Error;
                }

                // Unknown column names have no validation.
                return null;
            }
        }

        public string Error { get; private set; }

        private Result CheckInput(string columnValue)
        {
            // char.IsLetterOrDigit accepts any Unicode letter, not only ASCII. All over an empty
            // string is true, so the length check is what rejects it. Example: "abc12!" fails on
            // '!' before length is checked.
            if (! columnValue.All(char.IsLetterOrDigit))
            {
                return Result.Fail("Password can be letters and digits only");
            }

            if (columnValue.Length < 6)
            {
                return Result.Fail("Password too short");
            }
            
            return Result.Ok();
        }
        
        
    }
}
