using System;

namespace CoreScripts.DataManagement.GameUtilitiesManagement.BitMaskEnums
{
    /// <summary>
    /// The interaction bits of the hand tools, the same values as ItemBase.Type and the surfaces'
    /// InteractionTypes.
    /// </summary>
    [Flags]
    public enum InteractiveTools
    {
        Hand = 4,
        Mop = 8,
        PaintRollerApply = 16,
        PaintRollerFill = 32,
        PuttyKnifeApply = 64,
        PuttyKnifeFill = 128,
        VacuumCleaner = 8192
    }
}
