/*
 * Two plain classes with public fields and no behavior: one pairs a WcfTool with an employee id,
 * the other pairs a serial number with a drawer number.
 */
using System;
using System.ServiceModel;
using AtcDataContracts;


namespace AtcSystemService
{
    public class ToolUpdateData
    {
        public int CurrentEmployeeId;
        public WcfTool Tool;
    }

    public class DrawerId
    {
        public String SerialNumber;
        public int DrawerNumber;
    }
} 
