namespace ProtoBuf
{ 	
    /// <summary>
    /// Used to hold particulars relating to nested objects. This is opaque to the caller - simply
    /// give back the token when you have finished.
    /// </summary>
    public struct SubItemToken
    {
        /// <summary>
        /// Only this assembly reads the value. Callers just hand the token back.
        /// </summary>
        internal readonly int value;
        internal SubItemToken(int value)
        {
            this.value = value;
        }
    }
}
