/*
 * Defines the create, fetch-one, fetch-all, update and delete requests for CheckResult, each typed
 * through IReturn with the response it expects. Create and update pass an optional source object
 * to BaseRequest, and only update carries the id of an existing result.
 */
using System;
using System.Collections.Generic;

namespace Teldalia.TrafficLane.Checker.Model
{
    #region CheckResultCreateRequest
    public class CheckResultCreateRequest : BaseRequest, IReturn<CreatedResponse>
    {
        /// <summary>
        /// fromEntity defaults to null and is passed to BaseRequest as given.
        /// </summary>
        public CheckResultCreateRequest(object fromEntity = null) : base(fromEntity) { }

        public DateTime StartDateTime { get; set; }
        public IEnumerable<TemplateImage> TemplateImages { get; set; }
        public string SourceFolder { get; set; }

    }
    #endregion

    #region CheckResultRequest
    public class CheckResultRequest : IReturn<CheckResult>
    {
        /// <summary>
        /// Id selects the single CheckResult to return.
        /// </summary>
        public int Id { get; set; }
    }
    #endregion

    #region CheckResultsRequest
    /// <summary>
    /// Has no fields, so it cannot narrow the sequence of CheckResult it asks for.
    /// </summary>
    public class CheckResultsRequest : IReturn<IEnumerable<CheckResult>>
    {
    }
    #endregion

    #region CheckResultUpdateRequest
    public class CheckResultUpdateRequest : BaseRequest, IReturn<UpdatedResponse>, IHasIntegerKey
    {
        public CheckResultUpdateRequest(object fromEntity = null) : base(fromEntity) { }

        public int CheckResultId { get; set; }
        public DateTime StartDateTime { get; set; }
        public IEnumerable<TemplateImage> TemplateImages { get; set; }
        public string SourceFolder { get; set; }


        #region ServiceStackルール
        /// <summary>
        /// Maps IntegerKey onto CheckResultId, just as CheckResult does.
        /// </summary>
        public int IntegerKey { get { return this.CheckResultId; } set { this.CheckResultId = value; } }
        #endregion
    }
    #endregion

    #region CheckResultDeleteRequest
    public class CheckResultDeleteRequest : IReturn<DeletedResponse>
    {
        public int Id { get; set; }
    }
    #endregion
}
