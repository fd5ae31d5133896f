using System.Threading.Tasks;
using System;

using Teltonika.Functional;

namespace UI.Core.Communication.ConnectionManagers
{
    /// <summary>
    /// Provides convenient methods to <see cref="Result{T}"/> class
    /// </summary>
    public static class ResultExt
    {
        /// <summary>
        /// Converts <see cref="Maybe{T}"/> to <see cref="Result{T}"/>,
        /// error message described at error argument
        /// </summary>
        /// <typeparam name="T">Must be reference type</typeparam>
        /// <param name="maybe"><see cref="Maybe{T}"/> objet</param>
        /// <param name="errorMessage">Error message for <see cref="Result{T}.Fail"/> method</param>
        /// <returns>Task containing <see cref="Result{T}"/> object</returns>
        public static async Task<Result<T>> ToTaskResult<T>(this Maybe<T> maybe, string errorMessage)
            where T : class
        {
            // No value becomes a failed Result carrying errorMessage. Task.FromResult is already
            // complete, so both awaits finish synchronously.
            if (maybe.HasNoValue)
            {
                return await Task.FromResult(Result.Fail<T>(errorMessage));
            }

            return await Task.FromResult(Result.Ok<T>(maybe.Value));
        }
    }
}
