/*
 * Holds plain data records for objectives, their targets and the achievements recorded against
 * those targets, linked by integer ids. TargetInfo points to its objective through ObjectiveId,
 * and AchievementInfo points to its target through TargetId. Each constructor starts ids at -1 and
 * text at an empty string. The properties do no checking.
 */
#region Namespaces

using System;

#endregion

namespace Garvorix.WebParts.TargetAndObjectives.Business.Objects {
public  sealed class ObjectiveInfo : IDisposable {
  #region Fields

private int _objectiveId;
private string _title;
private string _statusNotes;

#endregion

  #region Properties

public int ObjectiveId {
get {
return _objectiveId;
}

set {
_objectiveId = value;
}
}

public string Title {
get {
return _title;
}

set {
_title = value;
}
}

public string StatusNotes {
get {
return _statusNotes;
}

set {
_statusNotes = value;
}
}

#endregion


#region Constructor

public ObjectiveInfo() {
// Ids start at -1 rather than 0, so a new record never carries an id that could belong to a stored
// record with id 0.
ObjectiveId = -1;
Title = string.Empty;
StatusNotes = string.Empty;
}

#endregion

#region IDisposable Implementation

public void Dispose() {
// Nothing here needs releasing; the call only opts the object out of finalization.
GC.SuppressFinalize(this);
}

#endregion
}


public  sealed class AchievementInfo : IDisposable {
  #region Fields

private int _achievementId;
private int _targetId;
private decimal _achievementValue;
private string _achievementDatestamp;

#endregion

  #region Properties

public int AchievementId {
get {
return _achievementId;
}

set {
_achievementId = value;
}
}

/// <summary>
/// Matches a TargetInfo.TargetId; no check ties the two together.
/// </summary>
public int TargetId {
get {
return _targetId;
}

set {
_targetId = value;
}
}

/// <summary>
/// A decimal keeps a value such as 12.5 exact, without binary rounding.
/// </summary>
public decimal AchievementValue {
get {
return _achievementValue;
}

set {
_achievementValue = value;
}
}

/// <summary>
/// Kept as text, so no date format is parsed or enforced.
/// </summary>
public string AchievementDateStamp {
get {
return _achievementDatestamp;
}

set {
_achievementDatestamp = value;
}
}

#endregion

#region Constructor

public AchievementInfo() {
AchievementId = -1;
TargetId = -1;
AchievementValue = -1;
AchievementDateStamp = string.Empty;
}

#endregion

#region IDisposable Implementation

public void Dispose() {
GC.SuppressFinalize(this);
}

#endregion
}


public  sealed class TargetInfo : IDisposable {
  #region Fields

private int _targetId;
private int _objectiveId;
private string _title;
private string _deadline;
private string _status;

#endregion

  #region Properties

public int TargetId {
get {
return _targetId;
}

set {
_targetId = value;
}
}

/// <summary>
/// Links this target to an ObjectiveInfo.ObjectiveId.
/// </summary>
public int ObjectiveId {
get {
return _objectiveId;
}

set {
_objectiveId = value;
}
}

public string Title {
get {
return _title;
}

set {
_title = value;
}
}

public string Deadline {
get {
return _deadline;
}

set {
_deadline = value;
}
}

/// <summary>
/// Free text; no fixed set of status values is enforced.
/// </summary>
public string Status {
get {
return _status;
}

set {
_status = value;
}
}

#endregion

#region Constructor

public TargetInfo() {
TargetId = -1;
ObjectiveId = -1;
Title = string.Empty;
// The deadline is kept as text, as the form gives it.
Deadline = string.Empty;
Status = string.Empty;
}

#endregion

#region IDisposable Implementation

public void Dispose() {
GC.SuppressFinalize(this);
}

#endregion
}
}
