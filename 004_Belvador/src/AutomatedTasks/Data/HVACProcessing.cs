/*
 * Wraps a SQL lookup of the expected AC supply temperature delta. The nested method class carries
 * a T-SQL body that reads ExpectedDelta from zLookupACSupplyTempDelta for one integer dry-bulb and
 * wet-bulb pair. Its constructor sets both parameters and runs the query at once, leaving the
 * scalar in Result.
 */
using System;
using BaseApplication;
using EllaTix;

namespace AutomatedTasks.Data
{
    class HVACProcessing
    {
        [DBMethodAttribute("HVAC_LookupACSupplyTempDelta")]
        [DBMethodBodyAttribute(DBMS.MSSQL,@"DECLARE @Delta float

							SELECT @Delta = ExpectedDelta 
							FROM zLookupACSupplyTempDelta 
							WHERE DryBulb = @DryBulb AND WetBulb = @WetBulb

							SELECT @Delta")]
        internal class LookupACSupplyTempDelta : BaseDBMethod
        {
            private int _drybulb;
            [DBMethodParamAttribute("DryBulb", typeof(Int32))]
            public int DryBulb
            {
                get { return _drybulb; }
                private set { _drybulb = value; }
            }
            private int _wetbulb;
            [DBMethodParamAttribute("WetBulb", typeof(Int32))]
            public int WetBulb
            {
                get { return _wetbulb; }
                private set { _wetbulb = value; }
            }

            private double _delta;
            public double Result
            {
                get { return _delta; }
                private set { _delta = value; }
            }

            public LookupACSupplyTempDelta(Double DryBulb, Double WetBulb)
            {
                // Both inputs go through ToInt first because the parameters are declared Int32 and
                // must equal the table columns exactly.
                this.DryBulb = DryBulb.ToInt();
                this.WetBulb = WetBulb.ToInt();

                // The query runs inside the constructor, so both parameter properties must be set
                // before this call; when no row matches, @Delta stays NULL in the SQL.
                this.Result = ToScalarValue<double>();
            }
        }
    }
}
