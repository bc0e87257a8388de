namespace Privolix.Framework
{
    #region class ProductDefinition
    /// <summary>
    /// Enumerates all the properties of product that a user can edit.
    /// </summary>
    public sealed class ProductDefinition
    {
    }
    #endregion class ProductDefinition
}
