namespace PRITENIX.ReturnValues
{
    public class ReturnValue__OK_Error
    {
        public ResultEnum__OK_Error Result { get; set; }
        public string Message { get; set; } = string.Empty;
    }

    /// <summary>
    /// Adds a typed payload to an OK/Error result. Message starts as an empty string, not null.
    /// </summary>
    public class ReturnValue_Property__OK_Error<T> : ReturnValue__OK_Error
    {
        public T OkObject { get; set; }
    }
}
