namespace Lambda
{
    /// <summary>
    /// Asks the device whether the position it reports may come from a mock-location app.
    /// </summary>
    public abstract class FakeLocationCheck
    {
        /// <summary>
        /// True when the device has no mock location source, so its GPS can be trusted.
        /// </summary>
        public abstract bool IsFakeLocationDisabled { get; }
    }

    /// <summary>
    /// The check for the running platform. A mock-location setting exists only on a phone; on
    /// this platform the position comes straight from the location service, so it is trusted.
    /// </summary>
    public class FakeLocationCheckByPlatform : FakeLocationCheck
    {
        public override bool IsFakeLocationDisabled
        {
            get { return true; }
        }
    }
}
