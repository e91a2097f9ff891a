/*
 * Checks AspectF's Retry and ErrorHandle wrappers by their expected counts: each test chains from
 * AspectF.Define, runs work that throws a set number of times, and asserts the tries made, the
 * handler calls, and what is returned or thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvroVo.Common.Utils;
using Xunit;

namespace EvroVo.Tests.Common
{
    public class AspectFTests
    {
        [Fact]
        public void RetryRunsAgainUntilTheWorkSucceeds()
        {
            var attempts = 0;
            var handled = 0;
            var failedCalled = false;

            // Tries 1 and 2 throw and try 3 returns, so with a second Retry argument of 2 the test
            // expects three runs, two handler calls and no failure call.
            var result = AspectF.Define
                .Retry(1, 2, e => handled++, errors => failedCalled = true, null)
                .Return(() =>
                {
                    if (++attempts < 3)
                    {
                        throw new InvalidOperationException("try " + attempts);
                    }
                    return "done";
                });

            Assert.Equal("done", result);
            Assert.Equal(3, attempts);
            Assert.Equal(2, handled);
            Assert.False(failedCalled);
        }

        [Fact]
        public void RetryGivesAllErrorsToTheFailureHandlerWhenEveryTryFails()
        {
            List<Exception> failures = null;

            AspectF.Define
                .Retry(1, 1, e => AspectExtensions.DoNothing(), errors => failures = errors.ToList(), null)
                .Do(() => throw new InvalidOperationException());

            // Under a second argument of 1 there are two tries, and both thrown errors are
            // expected to reach the failure handler.
            Assert.Equal(2, failures.Count);
        }

        [Fact]
        public void RetryWithoutFailureHandlerThrowsTheLastError()
        {
            var attempts = 0;
            var ex = Assert.Throws<InvalidOperationException>(() =>
                AspectF.Define
                    .Retry(1, 1, e => AspectExtensions.DoNothing(), null)
                    .Do(() => throw new InvalidOperationException("try " + ++attempts)));

            // The message numbers the try, so "try 2" shows that the rethrown error is the second
            // and last one.
            Assert.Equal("try 2", ex.Message);
        }

        [Fact]
        public void ErrorHandleTakesTheErrorAndReturnIsDefault()
        {
            Exception caught = null;

            var result = AspectF.Define
                .ErrorHandle(e => caught = e)
                .Return<int>(() => throw new ArgumentException("bad"));

            // The error reaches the callback instead of escaping, and Return<int> yields
            // default(int), which is 0.
            Assert.Equal(0, result);
            Assert.IsType<ArgumentException>(caught);
        }
    }
}
