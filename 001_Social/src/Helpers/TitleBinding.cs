namespace Social.Helpers
{
    /// <summary>
    /// Binding context of a page: the scale of its title font.
    /// </summary>
    public class TitleBinding<T>
    {
        public T TitleFactor { get; set; }

        public TitleBinding(T titleFactor)
        {
            TitleFactor = titleFactor;
        }
    }
}
