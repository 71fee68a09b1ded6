namespace TordeNo
{
    /// <summary>
    /// Returns whether the picker picked something up.
    /// </summary>
    interface IPickable
    {
        /// <summary>
        /// retorna se pegou algo
        /// </summary>
        bool pick(IngameLiveThing picker);


    }
}
