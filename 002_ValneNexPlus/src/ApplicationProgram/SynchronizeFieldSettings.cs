/*
 * Four plain flags with no change notification; Copy overwrites all four from another instance and
 * keeps the target object itself.
 */
namespace ValneNex.ApplicationProgram
{
    /// <summary>
    /// Which of the four inventory fields are synchronized.
    /// </summary>
    public class SynchronizeFieldSettings
    {
        public bool isFirstFieldSync { get; set; }
        public bool isSecondFieldSync { get; set; }
        public bool isThirdFieldSync { get; set; }
        public bool isFourthFieldSync { get; set; }

        /// <summary>
        /// from must not be null: reading its first flag would throw.
        /// </summary>
        public void Copy(SynchronizeFieldSettings from)
        {
            isFirstFieldSync = from.isFirstFieldSync;
            isSecondFieldSync = from.isSecondFieldSync;
            isThirdFieldSync = from.isThirdFieldSync;
            isFourthFieldSync = from.isFourthFieldSync;
        }
    }
}
