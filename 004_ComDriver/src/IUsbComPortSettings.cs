namespace ComDriver
{
    public interface IUsbComPortSettings
    {
        /// <summary>
        /// VendorID and the other USB values live on UniversalPortSettings.
        /// </summary>
        int ProductID { get; set; }
    }
}
