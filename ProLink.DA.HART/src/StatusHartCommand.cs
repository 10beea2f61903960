/*
 * Reads device status by executing the command once and answering every requested item from the
 * reply. An item is answered either by the reply parameter with the same name, or by one bit of a
 * group value described in the extended reply definitions. The reply parameters are prepared once
 * in the constructor. In an extended definition, Group names either a reply parameter or one of
 * two special groups that use the command response or device status codes, and Index selects the
 * bit. Every requested item is given the command status, whether or not a value was found.
 */
using System;
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    public class StatusHartCommand : HartCommand
    {
        private readonly HartParameterCollection _extendedReplyParameter;

        public StatusHartCommand()
        {
        }

        public StatusHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
            // The reply layout is fixed at construction; Read only fills these parameters by
            // executing the command.
            this.Response.Parameters = GetReadParameterCollection();

            _extendedReplyParameter = new HartParameterCollection();
            foreach (var paramTag in _tag.ExtendedReply)
            {
                HartParameter param = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);
                _extendedReplyParameter.Add(param);
            }
        }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");
            var status = StatusCode.Good;

            values = new ItemValueResultCollection();
            diagnosticInfo = null;

            foreach (var paramTag in _tag.Request)
            {
                HartParameter param = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);
                // A request definition without a value is sent as 0.
                if (paramTag.Value == null)
                    param.Value = 0;
                else
                    param.Value = paramTag.Value;
                this.Request.Parameters.Add(param);
            }

            foreach (var item in itemsToRead)
            {
                ItemValueResult readValue = new ItemValueResult(new ItemIdentifier(item.Name));
                values.Add(readValue);
            }

            // The command runs once, however many items are requested; every answer comes from
            // this single reply.
            status = ExecuteCommand();

            foreach (var value in values)
            {
                HartParameter param = this.Response.Parameters.Find(value.Name);
                if (param != null)
                {
                    value.Value = param.Value;
                }
                else
                {
                    // A name with no matching reply parameter is looked up as an extended reply
                    // bit.
                    var paramTag = _tag.ExtendedReply.Find(value.Name);
                    if (paramTag != null)
                    {
                        param = this.Response.Parameters.Find(paramTag.Group);

                        object data = null;

                        if (param != null)
                        {
                            data = param.Value;
                        }
                        else if (paramTag.Group.ToLower() == "specialgroup_commandstatusbyte")
                        {
                            data = this.CommandResponseStatusCode;
                        }
                        else if (paramTag.Group.ToLower() == "specialgroup_commanddevicestatusbyte")
                        {
                            data = this.CommandDeviceStatusCode;
                        }
                        
                        // When no source value is found, the item keeps no value but still
                        // receives the status below.
                        if (data != null)
                        {
                            int val = Convert.ToInt32(data);
                            val = val & 0x0000FFFF;

                            // Example: data 0x0014 with Index 2 gives 0x0004, returned as true for
                            // "Bool" or as 4 otherwise. The value is not shifted down to 1. An
                            // Index of 16 or more always gives 0 after the 16-bit mask.
                            val = val & (1 << paramTag.Index);
                            // The comparison with "Bool" is case-sensitive, so any other spelling
                            // returns the masked integer.
                            if (paramTag.DataType == "Bool")
                            {
                                value.Value = val != 0;
                            }
                            else
                            {
                                value.Value = val;
                            }
                        }
                    }
                }

                value.StatusCode = status;
            }

            return status;
        }
    }
}
