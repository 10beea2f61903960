using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Util;
using NLog;

namespace ProLink.DA.HART
{
    /// <summary>
    /// Sets the read on the Method
    /// </summary>
    public class SetReadHartCommand : HartCommand
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        ///  Variable to define read value.
        /// </summary>
        private readonly string Index_Code_To_Read = "IndexCodeToRead";

        /// <summary>
        /// Initializes a new instance of the SetReadHartCommand class.
        /// </summary>
        public SetReadHartCommand()
            : base()
        {

        }

        /// <summary>
        /// Initializes a new instance of the SetReadHartCommand class.
        /// </summary>
        /// <param name="dataSource">The specific device of interest</param>
        /// <param name="tag">Item tag to read/write</param>
        /// <param name="config">Device configuration object</param>
        /// <param name="channel">Device communications interface</param>
        public SetReadHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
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

            // lastKey records the first index group created (-1 means none yet). Plain reply
            // properties are attached to that group so that they travel with an indexed request
            // instead of needing a separate one.
            int lastKey = -1;
            HartParameterTagCollection replyParameters = new HartParameterTagCollection();

            try
            {
                Dictionary<int, HartParameterTagCollection> parameterList = new Dictionary<int, HartParameterTagCollection>();

                ItemValueResult not_HART7_value_result = null;

                foreach (string itemName in itemsToRead.Select(x => x.Name))
                {
                    // Every requested name gets a result entry up front, and values are filled in
                    // later by name. Names that never match a response keep a null value.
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
                        // If the value does not parse, TryParse sets key to 0, which is the
                        // default group.
                        int.TryParse(paramTag.Value.ToString(), out key);
                    }
                    else if (paramTag.IsCacheable)
                    {
                        //This is our message format!
                        key = Convert.ToInt32(_dataSource.GetIndexItemValue(paramTag.Name));
                    }

                    // HART 7 indexed tags are shifted down by one when the universal mode reads "7"
                    // (read once, at the first such tag); key 0 is never decremented.
                    if (paramTag.IsHART7Index)
                    {
                        if (not_HART7_value_result == null)
                            Ux.Read(context, new Item("HartUniversalMode"), out not_HART7_value_result, out DiagnosticInfo modeInfo);
                        if (not_HART7_value_result != null) //if the revision result is available
                        {
                            if (not_HART7_value_result.Value != null)  //value is not null
                            {
                                if (not_HART7_value_result.Value.ToString() != "7")  //value is not Hart 7
                                { }
                                else if (key > 0)//This means the gateway is HART 7 and value is > 0
                                { key--; }
                            }
                        }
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
                    // If no indexed tag was requested, the reply properties form group 0 on their
                    // own.
                    if (lastKey == -1)
                    {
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
                        // The group key is sent as the index request parameter when the reply
                        // defines IndexCodeToRead.
                        param.Value = key;

                        //Add the parameter to the request
                        Request.Parameters.Add(param);
                    }

                    //We need a new collection for each execution since we need to aggregate all 
                    //responses into a single data pool on each loop.
                    Response.Parameters = GetReadParameterCollection();
                    // A failed execution's status is kept; a later group does not replace it.
                    StatusCode cmdStatus = ExecuteCommand();
                    if (status == StatusCode.Good)
                    { status = cmdStatus; }

                    //The read on the variables to match the Hart tag File..
                    foreach (HartParameterTag paramTag in parameterList[key])
                    {
                        //fix the groups, if the name and group is not same
                        string resName = paramTag.Group;
                        // A tag's Group, when set, names the response parameter that holds its
                        // value; otherwise the tag's own name is used.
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
                // Exceptions are logged and not rethrown. The caller gets Bad, and values may be
                // only partly filled.
                log.Error("Exception captured in SetReadHartCommand::  Read(): " + ex.Message);
                status = StatusCode.Bad;
            }
            return status;
        }
    }//End of class
}//End of Namespace
