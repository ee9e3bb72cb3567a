/*
 * Maps each ControlType to a new processor instance for that device or protocol, so every call
 * returns a fresh object. SintonyProcessor serves two types and receives the type it was created
 * for.
 */
namespace GarteMex.Logic.Processors
{
    using Controls;
    using Resources;
    using System;

    public class ProcessorFactory : IProcessorFactory
    {
        public IDataProcessor CreateProcessor(ControlType controlType)
        {
            switch (controlType)
            {
                case ControlType.AritechPrinter:
                    return new AritechPrinterProcessor();
                case ControlType.GalaxyPrinter:
                    return new GalaxyProcessor();
                case ControlType.AritechPrinterFas:
                    return new AritechPrinterFasProcessor();
                case ControlType.GalaxySia:
                    return new GalaxySiaProcessor();
                case ControlType.GalaxySiaQuery:
                    return new GalaxySiaQueryProcessor();
                case ControlType.Sintony:
                case ControlType.SintonyGravis:
                    return new SintonyProcessor(controlType);
                case ControlType.SintonyPelco:
                    return new SintonyPelcoProcessor();
                case ControlType.Polon4xxx:
                    return new Polon4xxxProcessor();
                case ControlType.Polon4xxxTelsap:
                    return new Polon4xxxTelsapProcessor();
                case ControlType.Polon4xxxV8:
                    return new Polon4xxxV8Processor();
                case ControlType.Modbus:
                    return new ModbusProcessor();
                default:
                    // Any value without a case here, including one added to ControlType later,
                    // throws ArgumentException with the message from Strings.UnknownControlType.
                    throw new ArgumentException(Strings.UnknownControlType);
            }
        }
    }
}
