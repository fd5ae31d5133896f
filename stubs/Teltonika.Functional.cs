// Stand-in for the maker's library Teltonika.Functional (not to be had here): Result, Result<T>, Maybe<T>
// and the OnSuccess/Ensure/ToResult/OnFailure/OnBoth continuations that the project calls, on values and on Task.
using System;
using System.Threading.Tasks;

namespace Teltonika.Functional
{
    public class Result
    {
        private readonly string error;

        protected Result(bool isSuccess, string error)
        {
            IsSuccess = isSuccess;
            this.error = error;
        }

        public bool IsSuccess { get; }

        public bool IsFailure => !IsSuccess;

        public string Error => error;

        public static Result Ok() => new Result(true, null);

        public static Result Fail(string error) => new Result(false, error);

        public static Result<T> Ok<T>(T value) => new Result<T>(true, value, null);

        public static Result<T> Fail<T>(string error) => new Result<T>(false, default(T), error);
    }

    public class Result<T> : Result
    {
        private readonly T value;

        protected internal Result(bool isSuccess, T value, string error) : base(isSuccess, error)
        {
            this.value = value;
        }

        public T Value => IsSuccess ? value : throw new InvalidOperationException("There is no value for failure.");
    }

    public struct Maybe<T>
    {
        private readonly T value;

        private Maybe(T value)
        {
            this.value = value;
            HasValue = value != null;
        }

        public bool HasValue { get; }

        public bool HasNoValue => !HasValue;

        public T Value => HasValue ? value : throw new InvalidOperationException("Maybe has no value.");

        public static Maybe<T> None => new Maybe<T>();

        public static implicit operator Maybe<T>(T value) => new Maybe<T>(value);
    }

    public static class ResultExtensions
    {
        public static Result<T> ToResult<T>(this Maybe<T> maybe, string errorMessage) =>
            maybe.HasValue ? Result.Ok(maybe.Value) : Result.Fail<T>(errorMessage);

        public static async Task<Result<T>> ToResult<T>(this Task<Maybe<T>> maybeTask, string errorMessage) =>
            (await maybeTask.ConfigureAwait(false)).ToResult(errorMessage);

        public static Result<T> ToResult<T>(this T value, string errorMessage = "Value is null") where T : class =>
            value != null ? Result.Ok(value) : Result.Fail<T>(errorMessage);

        public static Result OnSuccess(this Result result, Action action)
        {
            if (result.IsSuccess)
                action();
            return result;
        }

        public static Result<T> OnSuccess<T>(this Result<T> result, Action<T> action)
        {
            if (result.IsSuccess)
                action(result.Value);
            return result;
        }

        public static Result<K> OnSuccess<T, K>(this Result<T> result, Func<T, K> func) =>
            result.IsSuccess ? Result.Ok(func(result.Value)) : Result.Fail<K>(result.Error);

        public static Result<K> OnSuccess<T, K>(this Result<T> result, Func<T, Result<K>> func) =>
            result.IsSuccess ? func(result.Value) : Result.Fail<K>(result.Error);

        public static Maybe<K> OnSuccess<T, K>(this Result<T> result, Func<T, Maybe<K>> func) =>
            result.IsSuccess ? func(result.Value) : Maybe<K>.None;

        public static async Task<Result> OnSuccess<T>(this Result<T> result, Func<T, Task<Result>> func) =>
            result.IsSuccess ? await func(result.Value).ConfigureAwait(false) : Result.Fail(result.Error);

        public static async Task<Result<K>> OnSuccess<T, K>(this Result<T> result, Func<T, Task<Result<K>>> func) =>
            result.IsSuccess ? await func(result.Value).ConfigureAwait(false) : Result.Fail<K>(result.Error);

        public static Result<T> Ensure<T>(this Result<T> result, Func<T, bool> predicate, string errorMessage)
        {
            if (result.IsFailure)
                return result;
            return predicate(result.Value) ? result : Result.Fail<T>(errorMessage);
        }

        public static Result OnFailure(this Result result, Action action)
        {
            if (result.IsFailure)
                action();
            return result;
        }

        public static Result<T> OnFailure<T>(this Result<T> result, Action action)
        {
            if (result.IsFailure)
                action();
            return result;
        }

        public static Result OnBoth(this Result result, Action<Result> action)
        {
            action(result);
            return result;
        }


        // Continuations on Task<Result>.
        public static async Task<Result> OnSuccess(this Task<Result> resultTask, Func<Task<Result>> func)
        {
            var result = await resultTask.ConfigureAwait(false);
            return result.IsSuccess ? await func().ConfigureAwait(false) : result;
        }

        public static async Task<Result<K>> OnSuccess<K>(this Task<Result> resultTask, Func<Task<Result<K>>> func)
        {
            var result = await resultTask.ConfigureAwait(false);
            return result.IsSuccess ? await func().ConfigureAwait(false) : Result.Fail<K>(result.Error);
        }

        public static async Task<Result> OnSuccess(this Task<Result> resultTask, Action action) =>
            (await resultTask.ConfigureAwait(false)).OnSuccess(action);

        public static async Task<Result> OnFailure(this Task<Result> resultTask, Action action) =>
            (await resultTask.ConfigureAwait(false)).OnFailure(action);

        public static async Task<Result> OnBoth(this Task<Result> resultTask, Action<Result> action) =>
            (await resultTask.ConfigureAwait(false)).OnBoth(action);

        // Continuations on Task<Result<T>>.
        public static async Task<Result<T>> OnSuccess<T>(this Task<Result<T>> resultTask, Action<T> action) =>
            (await resultTask.ConfigureAwait(false)).OnSuccess(action);

        public static async Task<Result<K>> OnSuccess<T, K>(this Task<Result<T>> resultTask, Func<T, Result<K>> func) =>
            (await resultTask.ConfigureAwait(false)).OnSuccess(func);

        public static async Task<Maybe<K>> OnSuccess<T, K>(this Task<Result<T>> resultTask, Func<T, Maybe<K>> func) =>
            (await resultTask.ConfigureAwait(false)).OnSuccess(func);

        public static async Task<Result<K>> OnSuccess<T, K>(this Task<Result<T>> resultTask, Func<T, Task<Result<K>>> func) =>
            await (await resultTask.ConfigureAwait(false)).OnSuccess(func).ConfigureAwait(false);

        public static async Task<Result> OnSuccess<T>(this Task<Result<T>> resultTask, Func<T, Task<Result>> func) =>
            await (await resultTask.ConfigureAwait(false)).OnSuccess(func).ConfigureAwait(false);

        public static async Task<Result<T>> OnFailure<T>(this Task<Result<T>> resultTask, Action action) =>
            (await resultTask.ConfigureAwait(false)).OnFailure(action);

        public static async Task<Result<T>> Ensure<T>(this Task<Result<T>> resultTask, Func<T, bool> predicate, string errorMessage) =>
            (await resultTask.ConfigureAwait(false)).Ensure(predicate, errorMessage);
    }
}
