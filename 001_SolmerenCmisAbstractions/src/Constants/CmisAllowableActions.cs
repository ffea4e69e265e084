using System;
using System.Collections.Generic;
using System.Linq;

namespace Solmeren.Cmis.Abstractions.Constants
{
    /// <summary>
    /// The constants for Allowable Actions (use for value of <code>AllowableAction.Action</code>).
    /// </summary>
    public static class CmisAllowableActions
    {
        /// <summary>
        /// May add the specified Object to the specified Folder.
        /// </summary>
        public static readonly string CanAddObjectToFolder = "canAddObjectToFolder";
        /// <summary>
        /// May apply an Access Control List to the object.
        /// </summary>
        public static readonly string CanApplyACL = "canApplyACL";
        /// <summary>
        /// May apply the specified Policy to the object
        /// </summary>
        public static readonly string CanApplyPolicy = "canApplyPolicy";
        /// <summary>
        /// May cancel the Check-Out state for the object
        /// </summary>
        public static readonly string CanCancelCheckOut = "canCancelCheckOut";
        /// <summary>
        /// May check-in the Document
        /// </summary>
        public static readonly string CanCheckIn = "canCheckIn";
        /// <summary>
        /// May check-out the Document
        /// </summary>
        public static readonly string CanCheckOut = "canCheckOut";
        /// <summary>
        /// May create a new Document
        /// </summary>
        public static readonly string CanCreateDocument = "canCreateDocument";
        /// <summary>
        /// May create a new Folder
        /// </summary>
        public static readonly string CanCreateFolder = "canCreateFolder";
        /// <summary>
        /// May create a new Item object
        /// </summary>
        public static readonly string CanCreateItem = "canCreateItem";
        /// <summary>
        /// May create a new Relationship object for the specified source and target
        /// </summary>
        public static readonly string CanCreateRelationship = "canCreateRelationship";
        /// <summary>
        /// May delete the Content Stream for the object
        /// </summary>
        public static readonly string CanDeleteContentStream = "canDeleteContentStream";
        /// <summary>
        /// May delete the specified Object
        /// </summary>
        public static readonly string CanDeleteObject = "canDeleteObject";
        /// <summary>
        /// May delete the specified Folder and all subfolders
        /// </summary>
        public static readonly string CanDeleteTree = "canDeleteTree";
        /// <summary>
        /// May get the current Access Control List on the object
        /// </summary>
        public static readonly string CanGetACL = "canGetACL";
        /// <summary>
        /// May get all of the versions of the specified Document
        /// </summary>
        public static readonly string CanGetAllVersions = "canGetAllVersions";
        /// <summary>
        /// May get the Policies applied to the specified Object
        /// </summary>
        public static readonly string CanGetAppliedPolicies = "canGetAppliedPolicies";
        /// <summary>
        /// May get the child Objects within the specified Folder
        /// </summary>
        public static readonly string CanGetChildren = "canGetChildren";
        /// <summary>
        /// May get the Content Stream for the object
        /// </summary>
        public static readonly string CanGetContentStream = "canGetContentStream";
        /// <summary>
        /// May get a list of all descendant objects in a specified folder
        /// </summary>
        public static readonly string CanGetDescendants = "canGetDescendants";
        /// <summary>
        /// May get the parent folder of the specified folder
        /// </summary>
        public static readonly string CanGetFolderParent = "canGetFolderParent";
        /// <summary>
        /// May get all folders in the tree under the specified folder
        /// </summary>
        public static readonly string CanGetFolderTree = "canGetFolderTree";
        /// <summary>
        /// May get the parent folders for this object (filed in)
        /// </summary>
        public static readonly string CanGetObjectParents = "canGetObjectParents";
        /// <summary>
        /// May get a list of relationship objects for this object
        /// </summary>
        public static readonly string CanGetObjectRelationships = "canGetObjectRelationships";
        /// <summary>
        /// May get the properties of the specified Object
        /// </summary>
        public static readonly string CanGetProperties = "canGetProperties";
        /// <summary>
        /// May get the list of renditions on the object
        /// </summary>
        public static readonly string CanGetRenditions = "canGetRenditions";
        /// <summary>
        /// May move the specified Object
        /// </summary>
        public static readonly string CanMoveObject = "canMoveObject";
        /// <summary>
        /// May remove this object from a Folder
        /// </summary>
        public static readonly string CanRemoveObjectFromFolder = "canRemoveObjectFromFolder";
        /// <summary>
        /// May remove the specified Policy from the object
        /// </summary>
        public static readonly string CanRemovePolicy = "canRemovePolicy";
        /// <summary>
        /// May set the Content Stream for the object
        /// </summary>
        public static readonly string CanSetContentStream = "canSetContentStream";
        /// <summary>
        /// May update the properties of the specified Object
        /// </summary>
        public static readonly string CanUpdateProperties = "canUpdateProperties";
    };
    
}
