/*
 * Converts Kenwood display state into the server's generic display models. LED colour becomes
 * indicator flags, and a received Kenwood display becomes three styled LCD lines on a fixed
 * background colour.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DrabeLio.Radios.Kenwood.Models.Sent;

using ServerRadioDisplayLine = TurboVUi.RadioDisplayLine;
using ServerRadioDisplay = TurboVUi.RadioLCDDisplay;
using TurboVUi.Radio_Adapters.GenericRadio;

namespace TurboVUi.Radio_Adapters.Kenwood
{
  public class KenwoodRadioDisplayConverter : IGenericRadioDisplayConverter
  {
    #region IRadioDisplayConverter Members

    public Dictionary<IndicatorIdType, bool> ConvertToIndicatorList(DrabeLio.Radios.Common.RadioFeatures.IDisplayEnabledRadio display)
    {
      // The next line dereferences this as-cast without a check, so only Kenwood display objects
      // are expected here.
      var kenwoodDisplay = display as DrabeLio.Radios.Common.RadioFeatures.IGenericDisplayEnabledRadio<DrabeLio.Radios.Kenwood.Models.Received.Display>;
      var dic = new Dictionary<IndicatorIdType, bool>();
      var ledColor = kenwoodDisplay.DisplayObject.Led.Color;
      // A red LED sets Emergency and an orange LED sets Priority; None or Green leaves both false.
      dic.Add(IndicatorIdType.Emergency, ledColor == DrabeLio.Radios.Kenwood.Models.Received.Display_Led.LedColor.Red);
      dic.Add(IndicatorIdType.Priority, ledColor == DrabeLio.Radios.Kenwood.Models.Received.Display_Led.LedColor.Orange);
      // The radio library reports no blinking LED (only None, Red, Green, Orange).
      dic.Add(IndicatorIdType.Phone, false);
      return dic;
    }

    public RadioLCDDisplay ConvertDisplay(
        object displayObject)
    {
      // Compares exact types, so a subclass of the Kenwood Display is also rejected.
      if (displayObject.GetType() != typeof(DrabeLio.Radios.Kenwood.Models.Received.Display))
        throw new ArgumentException("The display object is not a KenwoodDisplay object.", "displayObject");

      var genericDisplay = (displayObject as DrabeLio.Radios.Kenwood.Models.Received.Display);

      // The title is centred in size B, the main text right-aligned in size A and the subtext
      // left-aligned in size B, all black and bold.
      var displayLines = new RadioDisplayLine[]{new RadioDisplayLine(genericDisplay.Title, new RadioDisplayStyle(Color.Black, TextSize.SizeB, TextAlign.Center, RadioDisplayStyleFlags.Bold)),
              new RadioDisplayLine(genericDisplay.Text, new RadioDisplayStyle(Color.Black, TextSize.SizeA, TextAlign.Right, RadioDisplayStyleFlags.Bold)),
              new RadioDisplayLine(genericDisplay.SubText, new RadioDisplayStyle(Color.Black, TextSize.SizeB, TextAlign.Left, RadioDisplayStyleFlags.Bold))
      };

      return new RadioLCDDisplay(System.Drawing.ColorTranslator.FromHtml("#e49e2f"), displayLines);
    }

    #endregion IRadioDisplayConverter Members
  }
}
