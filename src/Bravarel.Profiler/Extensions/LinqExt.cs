namespace Bravarel.Profiler.Extensions
{
    /// <summary>
    /// Provides utility extensions for System.Linq.
    /// </summary>
    public static class LinqExt
    {
        /// <summary>
        /// Executes a left outer join on two enumerable sets.
        /// </summary>
        /// <typeparam name="TLeft">The type of the left object.</typeparam>
        /// <typeparam name="TRight">The type of the right object.</typeparam>
        /// <typeparam name="TKey">The type of the join key.</typeparam>
        /// <typeparam name="TResult">The joining result.</typeparam>
        /// <param name="left">The left object.</param>
        /// <param name="right">The right object.</param>
        /// <param name="leftKey">The left key lookup.</param>
        /// <param name="rightKey">The right key lookup.</param>
        /// <param name="result">The returned result.</param>
        /// <returns>A <see cref="IEnumerable{T}"/>.</returns>
        public static IEnumerable<TResult> LeftOuterJoin<TLeft, TRight, TKey, TResult>(
            this IEnumerable<TLeft> left,
            IEnumerable<TRight> right,
            Func<TLeft, TKey> leftKey,
            Func<TRight, TKey> rightKey,
            Func<TLeft, TRight, TResult> result)
            => left.GroupJoin(
                right,
                leftKey,
                rightKey,
                (l, r) => new { l, r })
            .SelectMany(
                o => o.r.DefaultIfEmpty(),
                (group, r) => new { Left = group.l, Right = r })
          .Select(o => result.Invoke(o.Left, o.Right));

        /// <summary>
        /// Executes a left outer join on two sets of strings.
        /// </summary>
        /// <param name="left">The left object.</param>
        /// <param name="right">The right object.</param>
        /// <returns>A <see cref="IEnumerable{T}"/>, empty if <paramref name="right"/> is <c>null</c>.</returns>
        public static IEnumerable<string> LeftOuterJoin(
            this IEnumerable<string> left,
            IEnumerable<string> right)
        {
            // Identity selector, so strings are joined on their own value with the default ordinal
            // equality.
            Func<string, string> selector = s => s;
            // A null right set gives an empty result rather than the left set unchanged.
            if (right == null)
            {
                return Array.Empty<string>();
            }

            // Every left item appears once per equal right item, or once alone when unmatched, so
            // duplicates multiply: ["a","a"] joined with ["a","a"] gives four "a". The result is
            // Left unless Left is null, in which case the matched right value is used.
            return left.GroupJoin(
                right,
                selector,
                selector,
                (l, r) => new { l, r })
            .SelectMany(
                o => o.r.DefaultIfEmpty(),
                (group, r) => new { Left = group.l, Right = r })
          .Select(anon => anon.Left ?? anon.Right);
        }
    }
}
