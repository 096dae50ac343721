// Stand-in for the composite application library's SubscriptionToken: written from its callers (001, 006).
namespace Microsoft.Practices.Composite.Presentation.Events
{
    using System;

    /// <summary>
    /// Names one subscription, so it can be removed again.
    /// </summary>
    public class SubscriptionToken : IEquatable<SubscriptionToken>
    {
        private readonly Guid mToken = Guid.NewGuid();

        public bool Equals(SubscriptionToken other)
        {
            return other != null && mToken == other.mToken;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as SubscriptionToken);
        }

        public override int GetHashCode()
        {
            return mToken.GetHashCode();
        }
    }
}
