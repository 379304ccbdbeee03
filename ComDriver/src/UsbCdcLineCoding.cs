/*
 * Mirrors the USB CDC line coding codes for parity and stop bits, so each member's value equals
 * the standard code for that field.
 */
using System.IO.Ports;

namespace ComDriver
{
    public enum T_USB_CDC_PARITY
    {
        USB_CDC_PARITY_NONE = 0x00,
        USB_CDC_PARITY_ODD = 0x01,
        USB_CDC_PARITY_EVEN = 0x02,        
        USB_CDC_PARITY_MARK = 0x03,
        USB_CDC_PARITY_SPACE = 0x04
    }

    public enum T_USB_CDC_STOP_BIT
    {
        USB_CDC_1_STOP_BIT = 0x00,
        USB_CDC_1_5_STOP_BIT = 0x01,
        USB_CDC_2_STOP_BIT = 0x02,
    }
}
