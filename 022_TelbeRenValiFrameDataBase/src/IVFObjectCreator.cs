/*
 * Declares a factory for the objects the database layer works with: the remote product database,
 * products, procedures, runtime, sequence and result records, unit types, plain and uncertain
 * values, and time spans.
 */
using System;

using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.Base;


namespace TelbeRen.ValiFrame.DataBase
{
    public interface IVFObjectCreator
    {
        VFProductDataBase CreateProductDataBase();
        VFProduct CreateProduct(string name);
        VFProcedure CreateProcedure(int procedureID);
        VFRuntimeInfo CreateRuntimeInfo();
        VFSequenceInfo CreateSequenceInfo(string name);
        VFProcedureResult CreateProcedureResult(string name);
        UnitType CreateUnitType(int unitType);
        VFValue CreateValue(double number, UnitType unit);
        VFValue CreateUncertainValue(double number, double uncertainty, UnitType unit);
        TimeSpan CreateTimeSpan(int numberOfSeconds);
    }
}
