namespace TordeNo
{
    /// <summary>
    /// Marks objects drawn as a flat quad on the floor (BillboardHelper.drawLameBillboard)
    /// instead of a model or an upright billboard.
    /// </summary>
    interface ILameBillboard
    {
    }
}
