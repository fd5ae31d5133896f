/*
 * SIM PIN actions 0 to 4; DisablePinProtection is the default value.
 */
namespace UI.Core.Conventions
{
    public enum SimPinOperationCode
    {
        DisablePinProtection = 0,
        EnablePinProtection = 1,
        ChangePin = 2,
        EnterPin = 3,
        ToggleActiveSim = 4
    }
}
