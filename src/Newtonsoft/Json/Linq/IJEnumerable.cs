/*
 * A sequence of JSON tokens that can be indexed by key, yielding another token sequence.
 */
using System.Collections.Generic;

namespace Newtonsoft.Json.Linq
{
    public interface IJEnumerable<T> : IEnumerable<T> where T : JToken
    {
        IJEnumerable<JToken> this[object key] { get; }
    }
}
