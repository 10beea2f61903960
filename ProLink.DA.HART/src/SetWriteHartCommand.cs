/*
 * Writes items to a HART device by grouping them by command index and sending one command per
 * group. Write first sorts each item's tag into a dictionary keyed by the index in the tag's
 * Value, adjusted for universal mode 7. Tags found only in the plain Reply join the first index
 * group seen. For each group it fills Request.Parameters from the written values, from current
 * device values read through Ux, or with 0, and then calls ExecuteCommand. The status of the last
 * command is returned and copied into a result for every written item.
 */
using System;
using System.Collections.Generic;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Util;
using System.Linq;

namespace ProLink.DA.HART
{
    public class SetWriteHartCommand : HartCommand
    {
        private readonly string Index_Code_To_Read = "IndexCodeToRead";
        public SetWriteHartCommand()
        {
        }

        public SetWriteHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
        }

        #region IWriteOperation Members

        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            StatusCode status = StatusCode.Good;
            results = new ItemResultCollection();
            // Holds the index of the first group created during collation, or -1 while none
            // exists. It decides which group the Reply-only tags join.
            int existingTagWindex = -1;
            diagnosticInfo = null;
            bool found = false;
            // Maps each index to the tags sent in that index's command. noWindex holds tags found
            // in Reply but not in ExtendedReply, which carry no index of their own.
            Dictionary<int,HartParameterTagCollection> commands = new Dictionary<int,HartParameterTagCollection>();
            HartParameterTagCollection noWindex = new HartParameterTagCollection();
            // Holds the last HartUniversalMode read, which is reused when matching ExtendedRequest
            // tags below. It stays null if no collated tag is HART7-indexed.
            ItemValueResult result = null;
            DiagnosticInfo diagInfo = null;

            //Colate commands
            foreach (ItemValue v in itemsToWrite)
            {
                ItemValueResult r = new ItemValueResult();
                r.Name = v.Name;
                // ExtendedReply is searched first. Only a miss there falls back to Reply, and tags
                // found that way skip index handling entirely.
                HartParameterTag tag = _tag.ExtendedReply.Find(v.Name);
                if (tag == null)
                {
                    tag = _tag.Reply.Find(v.Name);
                    if (tag != null)
                    {
                        noWindex.Add(tag);
                        continue;
                    }
                }

                int windex = 0;

                if (tag.Value != null)
                {
                    // The tag's Value holds its index as text. A null or non-numeric Value leaves
                    // windex at 0.
                    int.TryParse(tag.Value.ToString(), out windex);
                }

                if (tag.IsHART7Index == true)
                {
                    
                    // Each HART7-index tag triggers a fresh read of the universal mode, and the
                    // last result is reused in the request loop below.
                    // A failed read leaves the index unknown, so nothing is sent.
                    StatusCode modeStatus = Ux.Read(context, new Item("HartUniversalMode"), out result, out diagInfo);
                    // Returning here leaves results empty, and no command is sent.
                    if (modeStatus != StatusCode.Good) return modeStatus;
                    // In universal mode 7 a positive index moves down by one, so a tag Value of
                    // "3" is grouped under 2; an index of 0 stays 0.
                    if (result != null && result.Value != null && result.Value.ToString() == "7" && windex > 0)
                    {
                        windex -= 1;
                    }
                }

                if (!commands.ContainsKey(windex))
                {
                    commands[windex] = new HartParameterTagCollection();
                    if (existingTagWindex == -1)
                    {
                        existingTagWindex = windex;
                    }
                }
                commands[windex].Add(tag);
            }

            // Reply-only tags are added to the first index group. If no indexed tag was collated,
            // they form group 0 on their own.
            if (noWindex.Count > 0)
            {
                if (existingTagWindex == -1)
                {
                    commands[0] = noWindex;
                }
                else
                {
                    foreach (HartParameterTag tag in noWindex)
                    {
                        commands[existingTagWindex].Add(tag);
                    }
                }
            }
            // checkOut maps a request tag's Group to its Name, so a parameter named by group
            // resolves to the tag's name. All three collections are cleared for each group.
            Dictionary<string, string> checkOut = new Dictionary<string, string>();
            Dictionary<string, string> reversecheckOut = new Dictionary<string, string>();
            ItemCollection tagsCommandsToRead = new ItemCollection();
            //Write commands
            foreach (int windex in commands.Keys)
            {
                bool hasUserInput = false;
                string notUserInput = string.Empty;
                checkOut.Clear();
                reversecheckOut.Clear();
                tagsCommandsToRead.Clear();
                // Each command starts from a fresh write parameter set.
                Request.Parameters = GetWriteParameterCollection();

                foreach (HartParameterTag paramTag in _tag.ExtendedRequest)
                {
                    int paramWindex = 0;
                    int paramTagWindex = 0;
                    found = false;
                    if (paramTag.Value != null)
                    {
                        // Both indices start from the same parsed Value, but only paramWindex is
                        // lowered when found is set. In mode 7, a Value of "2" therefore matches
                        // group 1.
                        int.TryParse(paramTag.Value.ToString(), out paramWindex);
                        int.TryParse(paramTag.Value.ToString(), out paramTagWindex);
                    }
                    if (paramTag.IsHART7Index == true)
                    {
                        if (result != null)
                        {
                            if (result.Value != null)
                            {
                                if (result.Value.ToString() == "7" && paramTagWindex > 0)
                                {
                                    paramTagWindex -= 1;
                                    // found is reset for each request tag, so it lowers only
                                    // this HART7-indexed tag's index by one.
                                    found = true;
                                }
                            }
                        }
                    }
                    if (found) paramWindex -= 1;

                    if (windex == paramWindex)
                    {
                        // A request tag counts only if a collated tag in this group has the same
                        // name. Its group is then recorded in checkOut, and checkOut.Add throws if
                        // two matched tags share a group.
                        if (commands[windex].Where(tag => tag.Name == paramTag.Name).FirstOrDefault() != null)
                        {
                            checkOut.Add(paramTag.Group, paramTag.Name);
                            reversecheckOut.Add(paramTag.Name, paramTag.Group);
                            if (!commands[windex].Contains(paramTag.Name))
                            {
                                tagsCommandsToRead.Add(new Item(paramTag.Name));
                                hasUserInput = true;
                            }
                            else
                            {
                                notUserInput = paramTag.Name;
                            }
                        }
                    }
                }

                // Plain request tags whose name is not a checkOut key and whose Value is null are
                // queued to be read from the device, so their current values fill their
                // parameters.
                foreach (HartParameterTag reqTag in _tag.Request)
                {
                    if (!checkOut.ContainsKey(reqTag.Name))
                    {
                        if (reqTag.Value == null)
                            tagsCommandsToRead.Add(new Item(reqTag.Name));
                    }
                }

                // Parameters are filled only when something needs reading and that read returns
                // Good. Otherwise the command goes out with the parameters
                // GetWriteParameterCollection produced.
                if (tagsCommandsToRead.Count > 0)
                {
                    ItemValueResultCollection currentValue = null;
                    DiagnosticInfoCollection diag = null;
                    // When only a tag the collection already contains matched, its name is added
                    // so the read still covers it.
                    if (hasUserInput == false && !string.IsNullOrWhiteSpace(notUserInput))
                    {
                        tagsCommandsToRead.Add(new Item(notUserInput));
                    }
                    if (Ux.Read(new OperationContext(), tagsCommandsToRead, out currentValue, out diag) == StatusCode.Good)
                    {
                        foreach (HartParameter param in Request.Parameters)
                        {
                                string paramName = param.Name;
                                if (checkOut.ContainsKey(paramName))
                                {
                                    paramName = checkOut[paramName];
                                }
                                // The IndexCodeToRead parameter always carries the group's index,
                                // for example 2, in place of any value.
                                if (paramName == Index_Code_To_Read)
                                {
                                    param.Value = windex;
                                    continue;
                                }
                                // Values are taken in order: the caller's written value, then the
                                // value just read, then 0 for a parameter that is still null.
                                if (itemsToWrite.Contains(paramName))
                                {
                                    param.Value = itemsToWrite[paramName].Value;
                                }
                                else if (currentValue.Contains(paramName))
                                {
                                    param.Value = currentValue[paramName].Value;
                                }
                                else if (param.Value == null)
                                {
                                    param.Value = 0;
                                }

                        }
                    }
                }

                // Each ExecuteCommand overwrites status, so only the outcome of the last group
                // sent survives.
                Response.Parameters = GetReadParameterCollection();
                status = ExecuteCommand();
            }

            // Every written item gets the same status. If there are no groups, that status stays
            // Good.
            foreach (ItemValue v in itemsToWrite)
            {
                ItemResult r = new ItemResult(new ItemIdentifier(v.Name));
                r.StatusCode = status;
                results.Add(r);
            }
            return status;
        }

        #endregion
    }
}
