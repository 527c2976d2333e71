namespace Social.Helpers
{
    /// <summary>
    /// Binding context of a page: the scale of its title font.
    /// </summary>
    public class b<T>
    {
        public T TitleFactor { get; set; }

        public b(T titleFactor)
        {
            TitleFactor = titleFactor;
        }
    }
}
