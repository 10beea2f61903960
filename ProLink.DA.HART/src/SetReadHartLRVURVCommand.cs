using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Util;
using NLog;

namespace ProLink.DA.HART
{
    /// <summary>
    /// Sets the read on the Hart LRV URV command
    /// </summary>
    public class SetReadHartLRVURVCommand : HartCommand
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        ///  Variable to define index item code.
        /// </summary>
        private readonly string Index_Code_To_Read = "IndexCodeToRead";

        /// <summary>
        /// Initializes a new instance of the SetReadHartLRVURVCommand class.
        /// </summary>
        public SetReadHartLRVURVCommand()
            : base()
        {

        }

        /// <summary>
        /// Initializes a new instance of the SetReadHartLRVURVCommand class.
        /// </summary>
        /// <param name="dataSource">The specific device of interest</param>
        /// <param name="tag">Item tag to read/write</param>
        /// <param name="config">Device configuration object</param>
        /// <param name="channel">Device communications interface</param>
        public SetReadHartLRVURVCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
        }

        /// <summary>
        /// Reads the specified OPC context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemsToRead">The items to read.</param>
        /// <param name="values">The values.</param>
        /// <param name="diagnosticInfo">The diagnostic info.</param>
        /// <returns></returns>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode status = StatusCode.Good;
            values = new ItemValueResultCollection();
            diagnosticInfo = null;

            // lastKey is the first index group created, or -1 when there is none. Plain reply
            // properties ride along with that group.
            int lastKey = -1;
            HartParameterTagCollection replyParameters = new HartParameterTagCollection();

            try
            {
                Dictionary<int, HartParameterTagCollection> parameterList = new Dictionary<int, HartParameterTagCollection>();

                foreach (string itemName in itemsToRead.Select(x => x.Name))
                {
                    // Each requested name gets a result up front; names that no response fills
                    // stay null.
                    ItemValueResult result = new ItemValueResult();
                    result.Name = itemName;
                    values.Add(result);

                    //The item is embedded in another response
                    HartParameterTag paramTag = _tag.ExtendedReply.Find(itemName);
                    if (paramTag == null)
                    {
                        //We should check if it is a HART property..
                        HartParameterTag hartPropertyTag = _tag.Reply.Find(itemName);
                        if (hartPropertyTag != null)
                        {
                            replyParameters.Add(hartPropertyTag);
                            continue; //This is a HART supported property..
                        }
                    }
                    //This is specific to multiple variable
                    int key = 0;// Default key is 0
                    if (paramTag.Value != null)
                    {
                        int.TryParse(paramTag.Value.ToString(), out key);
                    }
                    else if (paramTag.IsCacheable)
                    {
                        //This is our message format!
                        key = Convert.ToInt32(_dataSource.GetIndexItemValue(paramTag.Name));
                    }

                    // For HART 7 indexed tags the key is decremented when the device's universal
                    // revision is 7; for example, a cached index of 3 sends 2. Key 0 stays 0.
                    if (paramTag.IsHART7Index && _dataSource.Identity.UniversalHartRevision == 7)
                    {
                        if (key > 0)//This means the gateway is HART 7 and value is > 0
                        { key--; }
                    }

                    // Create a new entry with list of all the properties...
                    if (!parameterList.ContainsKey(key))
                    {
                        HartParameterTagCollection items = new HartParameterTagCollection(); //we are creating new tag list where to specify multi dictionary
                        items.Add(paramTag);

                        parameterList[key] = items;  // Creating and assigning the collection
                        if (lastKey == -1) //This is for grouping  of for the similar tag like PV,SV etc..
                        { lastKey = key; }
                    }
                    else
                    {
                        parameterList[key].Add(paramTag); //This is for grouping of multiple variables
                    }
                }

                //Associate all of the none key'd properties with same key (can't miss them)
                if (replyParameters.Count > 0)
                {
                    if (lastKey == -1)
                    {
                        // When there is no indexed group, the reply properties alone form group 0.
                        parameterList[0] = replyParameters;
                    }
                    else
                    {
                        foreach (HartParameterTag paramTag in replyParameters)
                        {
                            parameterList[lastKey].Add(paramTag);
                        }
                    }
                }

                //Rotate through groups of parameters and build a HART message with the corresponding property index
                foreach (int key in parameterList.Keys)
                {
                    //Configure the request message
                    Request.Parameters = new HartParameterCollection();

                    //Look  for a index request parameter
                    HartParameterTag indexParam = _tag.Reply.Find(Index_Code_To_Read);
                    if (indexParam != null)
                    {
                        //Add an index request parameter
                        HartParameter param = new HartParameter(indexParam.Name, indexParam.Length, indexParam.DataType);
                        // The key is sent as IndexCodeToRead only if the reply defines that
                        // parameter.
                        param.Value = key;

                        //Add the parameter to the request
                        Request.Parameters.Add(param);
                    }

                    //We need a new collection for each execution since we need to aggregate all 
                    //responses into a single data pool on each loop.
                    Response.Parameters = GetReadParameterCollection();
                    StatusCode cmdStatus = ExecuteCommand();
                    if (status == StatusCode.Good)
                    { status = cmdStatus; }

                    //The read on the variables to match the Hart tag File..
                    foreach (HartParameterTag paramTag in parameterList[key])
                    {
                        //fix the groups, if the name and group is not same
                        string resName = paramTag.Group;
                        // The Group name takes precedence over the tag name when looking up the
                        // response parameter.
                        if (string.IsNullOrEmpty(resName))
                        {
                            resName = paramTag.Name;
                        }

                        HartParameter param = Response.Parameters.Find(resName);
                        if (param != null)
                        {
                            if (values.Contains(paramTag.Name))
                            {
                                values[paramTag.Name].Value = param.Value;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and fails the read, whose values may be partial.
                log.Error("Exception captured in SetReadHartLRVURVCommand::  Read(): " + ex.Message);
                status = StatusCode.Bad;
            }
            return status;
        }
    }//End of class
}//End of namespace
