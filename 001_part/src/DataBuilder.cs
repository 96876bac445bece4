/*
 * Serializes and deserializes a tree of Data objects in the protobuf wire format through
 * protobuf-net's TypeModel hooks, with one hand-written Write and Read overload per type. The
 * library first asks GetKeyImpl for a type's key, which is its index in knownTypes. It then passes
 * that key to Serialize or Deserialize, whose switches route to the matching overload. Write
 * overloads emit each non-default member under a fixed field number, and nested objects go into
 * length-delimited sub-items through recursive calls into the other overloads; Read overloads
 * mirror this. Root holds Options, TutorialData, UserData, Packages, Achievements and
 * TutorialLevels; a Package holds Levels; a Level holds Bubbles, Conveyors, a ClearCondition and a
 * BoardCondition.
 */
using System;
using ProtoBuf;
using ProtoBuf.Meta;

/// <summary>
/// The keys issued by GetKeyImpl mean something only to this model's own Serialize and Deserialize,
/// so the three members must agree on the same numbering.
/// </summary>
public sealed class DataBuilder : ProtoBuf.Meta.TypeModel {

	/// <summary>
	/// Holds no instance state; all type information lives in the static knownTypes table, so every
	/// instance behaves the same.
	/// </summary>
	public DataBuilder() {
	}

	/// <summary>
	/// Each type's position here is its model key: Achievement is 0, Root is 8 and UserData is 11.
	/// Serialize and Deserialize hard-code the same numbers, so inserting, removing or reordering
	/// an entry shifts every later key and must be matched in both switches.
	/// </summary>
	private static readonly System.Type[] knownTypes = new System.Type[]{ typeof(Data.Achievement), typeof(Data.BoardCondition), typeof(Data.Bubble), typeof(Data.ClearCondition), typeof(Data.Conveyor), typeof(Data.Level), typeof(Data.Options), typeof(Data.Package), typeof(Data.Root), typeof(Data.TutorialData), typeof(Data.TutorialLevel), typeof(Data.UserData)};

	protected override int GetKeyImpl(System.Type type) {
		// Array.IndexOf compares Type objects for equality, so a subclass or any unlisted type
		// yields -1 instead of a base type's key. A linear search over the twelve entries runs on
		// each lookup, and -1 matches no case in Serialize or Deserialize.
		return System.Array.IndexOf(knownTypes, type);
	}

	/// <summary>
	/// Writes Achievement fields 1 to 5 and 100, which are all strings except successcount. A null
	/// string or a successcount of 0 is left out entirely, so a reader sees the field as absent,
	/// and its object keeps whatever value it already held.
	/// </summary>
	private static void Write(Data.Achievement instance, ProtoWriter writer){
// obj and num are reused for every member; because obj is typed object, each string is cast back
// before it is written.
object obj;
int num;
// Only the exact type is accepted: an instance of a subclass makes ThrowUnexpectedSubtype throw
// before any of its fields are written.
if( instance.GetType() != typeof(Data.Achievement) ) { ThrowUnexpectedSubtype(typeof(Data.Achievement), instance.GetType()); }
obj = instance.title;
if( obj != null ){
// WireType.String is the length-delimited wire type; this file uses it for text and for nested
// objects alike.
ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
ProtoWriter.WriteString((string) obj, writer);}
obj = instance.successmethod;
if( obj != null ){
ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
ProtoWriter.WriteString((string) obj, writer);}
obj = instance.successtarget;
if( obj != null ){
ProtoWriter.WriteFieldHeader(3, WireType.String, writer);
ProtoWriter.WriteString((string) obj, writer);}
num = instance.successcount;
if( num != 0 ){
// Int32 values go out as varints with sign extension rather than zigzag, so a negative
// successcount costs ten bytes on the wire while small positive values take one.
ProtoWriter.WriteFieldHeader(4, WireType.Variant, writer);
ProtoWriter.WriteInt32(num, writer);}
obj = instance.achievementkey;
if( obj != null ){
ProtoWriter.WriteFieldHeader(5, WireType.String, writer);
ProtoWriter.WriteString((string) obj, writer);}
obj = instance.key;
if( obj != null ){
// Field 100 carries key here and in Level, Options, Package, TutorialData, TutorialLevel and
// UserData; Root, Bubble, Conveyor, BoardCondition and ClearCondition have no field 100.
ProtoWriter.WriteFieldHeader(100, WireType.String, writer);
ProtoWriter.WriteString((string) obj, writer);}
	}
	/// <summary>
	/// Reads headers until ReadFieldHeader returns 0 at the end of the current message or sub-item.
	/// With a null instance, the object is created on the first field and registered with the
	/// reader through NoteObject. With an existing object, fields are merged into it, and members
	/// absent from the data keep their current values.
	/// </summary>
	private static Data.Achievement Read(Data.Achievement instance, ProtoReader reader){
int field;
string str;
while ((field = reader.ReadFieldHeader()) > 0) {
switch(field) {
case 1:
// Every case repeats this null check, because a case cannot know whether an earlier field already
// created the object.
if(instance == null){instance = new Data.Achievement();ProtoReader.NoteObject(instance, reader);}
str = reader.ReadString();
// The null test keeps a null result from ReadString from overwriting an existing title.
if(str != null) instance.title = str;
continue;
case 2:
if(instance == null){instance = new Data.Achievement();ProtoReader.NoteObject(instance, reader);}
str = reader.ReadString();
if(str != null) instance.successmethod = str;
continue;
case 3:
if(instance == null){instance = new Data.Achievement();ProtoReader.NoteObject(instance, reader);}
str = reader.ReadString();
if(str != null) instance.successtarget = str;
continue;
case 4:
if(instance == null){instance = new Data.Achievement();ProtoReader.NoteObject(instance, reader);}
// A repeated field 4 just overwrites, so the last occurrence in the data wins.
instance.successcount = reader.ReadInt32();
continue;
case 5:
if(instance == null){instance = new Data.Achievement();ProtoReader.NoteObject(instance, reader);}
str = reader.ReadString();
if(str != null) instance.achievementkey = str;
continue;
case 100:
if(instance == null){instance = new Data.Achievement();ProtoReader.NoteObject(instance, reader);}
str = reader.ReadString();
if(str != null) instance.key = str;
continue;
default:
// Unknown field numbers are skipped rather than rejected, so data carrying extra fields still
// loads. This break leaves only the switch, and the while loop moves on to the next header.
if(instance == null){instance = new Data.Achievement();ProtoReader.NoteObject(instance, reader);}reader.SkipField();
break; }
}
// Covers a message with no fields at all, such as an Achievement whose members were all null or
// zero when written: the caller still gets a fresh object and never null.
if(instance == null){instance = new Data.Achievement();ProtoReader.NoteObject(instance, reader);}
return instance;
	}
	/// <summary>
	/// Each int array is written unpacked: one Variant header plus one varint per element, all
	/// under that array's field number. A null array and an empty array both write nothing, so a
	/// reader cannot tell them apart.
	/// </summary>
	private static void Write(Data.BoardCondition instance, ProtoWriter writer){
int[] arr;
if( instance.GetType() != typeof(Data.BoardCondition) ) { ThrowUnexpectedSubtype(typeof(Data.BoardCondition), instance.GetType()); }
arr = instance.color;
if( arr != null ) {foreach(int item in arr){
// Example: color {3, 5} writes header 1, then 3, then header 1, then 5. Nothing marks where the
// array ends, so the reader collects consecutive headers.
ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);ProtoWriter.WriteInt32(item, writer);}}
arr = instance.startColor;
if( arr != null ) {foreach(int item in arr){
ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);ProtoWriter.WriteInt32(item, writer);}}
arr = instance.starScore;
if( arr != null ) {foreach(int item in arr){
ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);ProtoWriter.WriteInt32(item, writer);}}
arr = instance.item;
if( arr != null ) {foreach(int item in arr){
ProtoWriter.WriteFieldHeader(4, WireType.Variant, writer);ProtoWriter.WriteInt32(item, writer);}}
arr = instance.bossMapBubbleProbability;
if( arr != null ) {foreach(int item in arr){
ProtoWriter.WriteFieldHeader(5, WireType.Variant, writer);ProtoWriter.WriteInt32(item, writer);}}
	}
	/// <summary>
	/// Each array field accepts both encodings used for repeated ints in protobuf: separate Variant
	/// entries, as Write produces, or one length-delimited packed block. The values read are
	/// appended to the array the object already holds.
	/// </summary>
	private static Data.BoardCondition Read(Data.BoardCondition instance, ProtoReader reader){
int field;
while ((field = reader.ReadFieldHeader()) > 0) {
switch(field) {
case 1:
if(instance == null){instance = new Data.BoardCondition();ProtoReader.NoteObject(instance, reader);}
{
// oldArr is captured before reading, so the new values extend the existing array instead of
// replacing it.
int[] oldArr = instance.color, newArr;
System.Collections.Generic.List<int> arr = new System.Collections.Generic.List<int>();
// In the unpacked form, the current value is read first. TryReadFieldHeader then consumes the next
// header only if it carries the same field number, so a run of entries fills one list and costs
// one array allocation.
if(reader.WireType != WireType.String)
{    int fieldn = reader.FieldNumber;    do { arr.Add(reader.ReadInt32()); }    while (reader.TryReadFieldHeader(fieldn));}
else
{
// In the packed form, StartSubItem confines reading to the block's declared length, HasSubValue
// reports whether varints remain inside it, and EndSubItem closes the block before the outer loop
// resumes.
SubItemToken tok = ProtoReader.StartSubItem(reader);
while (ProtoReader.HasSubValue(WireType.Variant, reader)) { arr.Add(reader.ReadInt32());}
ProtoReader.EndSubItem(tok, reader);}
// Merge by concatenation. With oldArr {1, 2} and three new values {7, 8, 9}, oldLen is 2, newArr
// has length 5 and ends up as {1, 2, 7, 8, 9}. A field that reappears later in the message, after
// other fields, comes back to this case and is appended the same way.
int oldLen = oldArr == null ? 0 : oldArr.Length;
newArr = new int[oldLen + arr.Count];
if(oldLen != 0) oldArr.CopyTo(newArr, 0);
arr.CopyTo(newArr, oldLen);
if(newArr != null) instance.color = newArr;
}
continue;
// Cases 2 to 5 repeat the color logic for startColor, starScore, item and
// bossMapBubbleProbability; a change to either encoding path must be copied into all five.
case 2:
if(instance == null){instance = new Data.BoardCondition();ProtoReader.NoteObject(instance, reader);}
{
int[] oldArr = instance.startColor, newArr;
System.Collections.Generic.List<int> arr = new System.Collections.Generic.List<int>();
if(reader.WireType != WireType.String)
{    int fieldn = reader.FieldNumber;    do { arr.Add(reader.ReadInt32()); }    while (reader.TryReadFieldHeader(fieldn));}
else
{
SubItemToken tok = ProtoReader.StartSubItem(reader);
while (ProtoReader.HasSubValue(WireType.Variant, reader)) { arr.Add(reader.ReadInt32());}
ProtoReader.EndSubItem(tok, reader);}
int oldLen = oldArr == null ? 0 : oldArr.Length;
newArr = new int[oldLen + arr.Count];
if(oldLen != 0) oldArr.CopyTo(newArr, 0);
arr.CopyTo(newArr, oldLen);
if(newArr != null) instance.startColor = newArr;
}
continue;
case 3:
if(instance == null){instance = new Data.BoardCondition();ProtoReader.NoteObject(instance, reader);}
{
int[] oldArr = instance.starScore, newArr;
System.Collections.Generic.List<int> arr = new System.Collections.Generic.List<int>();
if(reader.WireType != WireType.String)
{    int fieldn = reader.FieldNumber;    do { arr.Add(reader.ReadInt32()); }    while (reader.TryReadFieldHeader(fieldn));}
else
{
SubItemToken tok = ProtoReader.StartSubItem(reader);
while (ProtoReader.HasSubValue(WireType.Variant, reader)) { arr.Add(reader.ReadInt32());}
ProtoReader.EndSubItem(tok, reader);}
int oldLen = oldArr == null ? 0 : oldArr.Length;
newArr = new int[oldLen + arr.Count];
if(oldLen != 0) oldArr.CopyTo(newArr, 0);
arr.CopyTo(newArr, oldLen);
if(newArr != null) instance.starScore = newArr;
}
continue;
case 4:
if(instance == null){instance = new Data.BoardCondition();ProtoReader.NoteObject(instance, reader);}
{
int[] oldArr = instance.item, newArr;
System.Collections.Generic.List<int> arr = new System.Collections.Generic.List<int>();
if(reader.WireType != WireType.String)
{    int fieldn = reader.FieldNumber;    do { arr.Add(reader.ReadInt32()); }    while (reader.TryReadFieldHeader(fieldn));}
else
{
SubItemToken tok = ProtoReader.StartSubItem(reader);
while (ProtoReader.HasSubValue(WireType.Variant, reader)) { arr.Add(reader.ReadInt32());}
ProtoReader.EndSubItem(tok, reader);}
int oldLen = oldArr == null ? 0 : oldArr.Length;
newArr = new int[oldLen + arr.Count];
if(oldLen != 0) oldArr.CopyTo(newArr, 0);
arr.CopyTo(newArr, oldLen);
if(newArr != null) instance.item = newArr;
}
continue;
case 5:
if(instance == null){instance = new Data.BoardCondition();ProtoReader.NoteObject(instance, reader);}
{
// bossMapBubbleProbability is handled like the other int arrays; its values are read as plain
// Int32 with no range check.
int[] oldArr = instance.bossMapBubbleProbability, newArr;
System.Collections.Generic.List<int> arr = new System.Collections.Generic.List<int>();
if(reader.WireType != WireType.String)
{    int fieldn = reader.FieldNumber;    do { arr.Add(reader.ReadInt32()); }    while (reader.TryReadFieldHeader(fieldn));}
else
{
SubItemToken tok = ProtoReader.StartSubItem(reader);
while (ProtoReader.HasSubValue(WireType.Variant, reader)) { arr.Add(reader.ReadInt32());}
ProtoReader.EndSubItem(tok, reader);}
int oldLen = oldArr == null ? 0 : oldArr.Length;
newArr = new int[oldLen + arr.Count];
if(oldLen != 0) oldArr.CopyTo(newArr, 0);
arr.CopyTo(newArr, oldLen);
if(newArr != null) instance.bossMapBubbleProbability = newArr;
}
continue;
default:
if(instance == null){instance = new Data.BoardCondition();ProtoReader.NoteObject(instance, reader);}reader.SkipField();
break; }
}
// An empty BoardCondition sub-item still yields an object, with every array left as the
// constructor set it.
if(instance == null){instance = new Data.BoardCondition();ProtoReader.NoteObject(instance, reader);}
return instance;
	}
	/// <summary>
	/// Writes x, y, c and t as fields 1 to 4 and leaves out any that are 0. A Bubble at 0,0 with c
	/// and t both 0 writes no bytes at all. Its parent's sub-item frame still carries it, though,
	/// so an array keeps its element count through a round trip.
	/// </summary>
	private static void Write(Data.Bubble instance, ProtoWriter writer){
int num;
if( instance.GetType() != typeof(Data.Bubble) ) { ThrowUnexpectedSubtype(typeof(Data.Bubble), instance.GetType()); }
num = instance.x;
if( num != 0 ){
ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
ProtoWriter.WriteInt32(num, writer);}
num = instance.y;
if( num != 0 ){
ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
ProtoWriter.WriteInt32(num, writer);}
num = instance.c;
if( num != 0 ){
ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
ProtoWriter.WriteInt32(num, writer);}
num = instance.t;
if( num != 0 ){
ProtoWriter.WriteFieldHeader(4, WireType.Variant, writer);
ProtoWriter.WriteInt32(num, writer);}
	}
	/// <summary>
	/// Array readers call this with null, so each element becomes a new Bubble, even when its
	/// sub-item is empty.
	/// </summary>
	private static Data.Bubble Read(Data.Bubble instance, ProtoReader reader){
int field;
while ((field = reader.ReadFieldHeader()) > 0) {
switch(field) {
case 1:
if(instance == null){instance = new Data.Bubble();ProtoReader.NoteObject(instance, reader);}
instance.x = reader.ReadInt32();
continue;
case 2:
if(instance == null){instance = new Data.Bubble();ProtoReader.NoteObject(instance, reader);}
instance.y = reader.ReadInt32();
continue;
case 3:
if(instance == null){instance = new Data.Bubble();ProtoReader.NoteObject(instance, reader);}
instance.c = reader.ReadInt32();
continue;
case 4:
if(instance == null){instance = new Data.Bubble();ProtoReader.NoteObject(instance, reader);}
instance.t = reader.ReadInt32();
continue;
default:
if(instance == null){instance = new Data.Bubble();ProtoReader.NoteObject(instance, reader);}reader.SkipField();
break; }
}
if(instance == null){instance = new Data.Bubble();ProtoReader.NoteObject(instance, reader);}
return instance;
	}
	/// <summary>
	/// Mixes ints and flags. A flag is written only when true, as varint 1, and a false flag is
	/// omitted like a zero int. Numbering jumps from 6 to 8, and neither this method nor the reader
	/// uses field 7.
	/// </summary>
	private static void Write(Data.ClearCondition instance, ProtoWriter writer){
int num;
bool boo;
if( instance.GetType() != typeof(Data.ClearCondition) ) { ThrowUnexpectedSubtype(typeof(Data.ClearCondition), instance.GetType()); }
num = instance.moveCount;
if( num != 0 ){
// Example: moveCount 25 writes the header byte 8 (field 1 times 8, plus wire type 0), followed by
// the single varint byte 25.
ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
ProtoWriter.WriteInt32(num, writer);}
boo = instance.isAllBurst;
if( boo ){
ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
ProtoWriter.WriteBoolean(boo, writer);}
boo = instance.isBirdRescue;
if( boo ){
ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
ProtoWriter.WriteBoolean(boo, writer);}
num = instance.getBirdCount;
if( num != 0 ){
ProtoWriter.WriteFieldHeader(4, WireType.Variant, writer);
ProtoWriter.WriteInt32(num, writer);}
boo = instance.isKillWolf;
if( boo ){
ProtoWriter.WriteFieldHeader(5, WireType.Variant, writer);
ProtoWriter.WriteBoolean(boo, writer);}
num = instance.wolfLife;
if( num != 0 ){
ProtoWriter.WriteFieldHeader(6, WireType.Variant, writer);
ProtoWriter.WriteInt32(num, writer);}
boo = instance.isGetCarrot;
if( boo ){
ProtoWriter.WriteFieldHeader(8, WireType.Variant, writer);
ProtoWriter.WriteBoolean(boo, writer);}
num = instance.getCarrotCount;
if( num != 0 ){
ProtoWriter.WriteFieldHeader(9, WireType.Variant, writer);
ProtoWriter.WriteInt32(num, writer);}
num = instance.carrotTotalCount;
if( num != 0 ){
ProtoWriter.WriteFieldHeader(10, WireType.Variant, writer);
ProtoWriter.WriteInt32(num, writer);}
boo = instance.isLeadTheDove;
if( boo ){
ProtoWriter.WriteFieldHeader(11, WireType.Variant, writer);
ProtoWriter.WriteBoolean(boo, writer);}
	}
	/// <summary>
	/// ReadBoolean decodes the varint written by WriteBoolean; each int or flag field is
	/// last-write-wins, as in the other readers.
	/// </summary>
	private static Data.ClearCondition Read(Data.ClearCondition instance, ProtoReader reader){
int field;
while ((field = reader.ReadFieldHeader()) > 0) {
switch(field) {
case 1:
if(instance == null){instance = new Data.ClearCondition();ProtoReader.NoteObject(instance, reader);}
instance.moveCount = reader.ReadInt32();
continue;
case 2:
if(instance == null){instance = new Data.ClearCondition();ProtoReader.NoteObject(instance, reader);}
instance.isAllBurst = reader.ReadBoolean();
continue;
case 3:
if(instance == null){instance = new Data.ClearCondition();ProtoReader.NoteObject(instance, reader);}
instance.isBirdRescue = reader.ReadBoolean();
continue;
case 4:
if(instance == null){instance = new Data.ClearCondition();ProtoReader.NoteObject(instance, reader);}
instance.getBirdCount = reader.ReadInt32();
continue;
case 5:
if(instance == null){instance = new Data.ClearCondition();ProtoReader.NoteObject(instance, reader);}
instance.isKillWolf = reader.ReadBoolean();
continue;
case 6:
if(instance == null){instance = new Data.ClearCondition();ProtoReader.NoteObject(instance, reader);}
instance.wolfLife = reader.ReadInt32();
continue;
case 8:
if(instance == null){instance = new Data.ClearCondition();ProtoReader.NoteObject(instance, reader);}
instance.isGetCarrot = reader.ReadBoolean();
continue;
case 9:
if(instance == null){instance = new Data.ClearCondition();ProtoReader.NoteObject(instance, reader);}
instance.getCarrotCount = reader.ReadInt32();
continue;
case 10:
if(instance == null){instance = new Data.ClearCondition();ProtoReader.NoteObject(instance, reader);}
instance.carrotTotalCount = reader.ReadInt32();
continue;
case 11:
if(instance == null){instance = new Data.ClearCondition();ProtoReader.NoteObject(instance, reader);}
instance.isLeadTheDove = reader.ReadBoolean();
continue;
default:
// Field 7 has no case, so incoming data numbered 7 ends up here and is skipped.
if(instance == null){instance = new Data.ClearCondition();ProtoReader.NoteObject(instance, reader);}reader.SkipField();
break; }
}
if(instance == null){instance = new Data.ClearCondition();ProtoReader.NoteObject(instance, reader);}
return instance;
	}
	/// <summary>
	/// Writes the seven ints x, y, inX, inY, outX, outY and group as fields 1 to 7 in that order,
	/// leaving out each one that is 0.
	/// </summary>
	private static void Write(Data.Conveyor instance, ProtoWriter writer){
int num;
if( instance.GetType() != typeof(Data.Conveyor) ) { ThrowUnexpectedSubtype(typeof(Data.Conveyor), instance.GetType()); }
num = instance.x;
if( num != 0 ){
ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
ProtoWriter.WriteInt32(num, writer);}
num = instance.y;
if( num != 0 ){
ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
ProtoWriter.WriteInt32(num, writer);}
num = instance.inX;
if( num != 0 ){
ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
ProtoWriter.WriteInt32(num, writer);}
num = instance.inY;
if( num != 0 ){
ProtoWriter.WriteFieldHeader(4, WireType.Variant, writer);
ProtoWriter.WriteInt32(num, writer);}
num = instance.outX;
if( num != 0 ){
ProtoWriter.WriteFieldHeader(5, WireType.Variant, writer);
ProtoWriter.WriteInt32(num, writer);}
num = instance.outY;
if( num != 0 ){
ProtoWriter.WriteFieldHeader(6, WireType.Variant, writer);
ProtoWriter.WriteInt32(num, writer);}
num = instance.group;
if( num != 0 ){
ProtoWriter.WriteFieldHeader(7, WireType.Variant, writer);
ProtoWriter.WriteInt32(num, writer);}
	}
	/// <summary>
	/// A Conveyor read from an empty sub-item keeps all seven coordinates at their constructor
	/// values.
	/// </summary>
	private static Data.Conveyor Read(Data.Conveyor instance, ProtoReader reader){
int field;
while ((field = reader.ReadFieldHeader()) > 0) {
switch(field) {
case 1:
if(instance == null){instance = new Data.Conveyor();ProtoReader.NoteObject(instance, reader);}
instance.x = reader.ReadInt32();
continue;
case 2:
if(instance == null){instance = new Data.Conveyor();ProtoReader.NoteObject(instance, reader);}
instance.y = reader.ReadInt32();
continue;
case 3:
if(instance == null){instance = new Data.Conveyor();ProtoReader.NoteObject(instance, reader);}
instance.inX = reader.ReadInt32();
continue;
case 4:
if(instance == null){instance = new Data.Conveyor();ProtoReader.NoteObject(instance, reader);}
instance.inY = reader.ReadInt32();
continue;
case 5:
if(instance == null){instance = new Data.Conveyor();ProtoReader.NoteObject(instance, reader);}
instance.outX = reader.ReadInt32();
continue;
case 6:
if(instance == null){instance = new Data.Conveyor();ProtoReader.NoteObject(instance, reader);}
instance.outY = reader.ReadInt32();
continue;
case 7:
if(instance == null){instance = new Data.Conveyor();ProtoReader.NoteObject(instance, reader);}
instance.group = reader.ReadInt32();
continue;
default:
if(instance == null){instance = new Data.Conveyor();ProtoReader.NoteObject(instance, reader);}reader.SkipField();
break; }
}
if(instance == null){instance = new Data.Conveyor();ProtoReader.NoteObject(instance, reader);}
return instance;
	}
	/// <summary>
	/// Nested objects are framed as length-delimited sub-items: WriteFieldHeader with
	/// WireType.String, then StartSubItem, a recursive Write into the child's own overload, and
	/// EndSubItem, which closes the frame so the reader can find where the child ends.
	/// </summary>
	private static void Write(Data.Level instance, ProtoWriter writer){
object obj;
int num;
if( instance.GetType() != typeof(Data.Level) ) { ThrowUnexpectedSubtype(typeof(Data.Level), instance.GetType()); }
num = instance.num;
if( num != 0 ){
ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
ProtoWriter.WriteInt32(num, writer);}
Data.Bubble[] bubbles = instance.bubbles;
// One token variable serves every sub-item in this method, because each Start/End pair finishes
// before the next one starts.
SubItemToken tok;
if( bubbles != null ) { int i; for( i = 0 ; i < bubbles.Length ; ++i){
Data.Bubble item = bubbles[i];
// Null elements are skipped. An array {b0, null, b1} writes two sub-items and reads back as a
// two-element array, so every position after a null shifts down by one.
if( item != null ){
ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
tok = ProtoWriter.StartSubItem(item, writer);
Write(item, writer);
ProtoWriter.EndSubItem(tok, writer);}
} }
Data.Conveyor[] conveyors = instance.conveyors;
if( conveyors != null ) { int i; for( i = 0 ; i < conveyors.Length ; ++i){
Data.Conveyor item = conveyors[i];
if( item != null ){
ProtoWriter.WriteFieldHeader(3, WireType.String, writer);
tok = ProtoWriter.StartSubItem(item, writer);
Write(item, writer);
ProtoWriter.EndSubItem(tok, writer);}
} }
// obj is reused for the nested members and key. Because it is typed object, each cast below picks
// the typed Write overload at compile time; no Write overload takes an object.
obj = instance.clearCondition;
if( obj != null ){
ProtoWriter.WriteFieldHeader(4, WireType.String, writer);
tok = ProtoWriter.StartSubItem(obj, writer);
Write((Data.ClearCondition)obj, writer);
ProtoWriter.EndSubItem(tok, writer);}
obj = instance.boardCondition;
if( obj != null ){
ProtoWriter.WriteFieldHeader(5, WireType.String, writer);
tok = ProtoWriter.StartSubItem(obj, writer);
Write((Data.BoardCondition)obj, writer);
ProtoWriter.EndSubItem(tok, writer);}
obj = instance.key;
if( obj != null ){
ProtoWriter.WriteFieldHeader(100, WireType.String, writer);
ProtoWriter.WriteString((string) obj, writer);}
	}
	/// <summary>
	/// Array fields open each element's sub-item and call the element reader with null, so every
	/// element is a fresh object. Single nested fields pass the current member instead, so its
	/// contents are merged.
	/// </summary>
	private static Data.Level Read(Data.Level instance, ProtoReader reader){
int field;
string str;
while ((field = reader.ReadFieldHeader()) > 0) {
switch(field) {
case 1:
if(instance == null){instance = new Data.Level();ProtoReader.NoteObject(instance, reader);}
instance.num = reader.ReadInt32();
continue;
case 2:
if(instance == null){instance = new Data.Level();ProtoReader.NoteObject(instance, reader);}
{
// Unlike the int arrays, there is no packed branch here: message elements always arrive as
// separate length-delimited entries, and the loop collects consecutive field-2 entries.
Data.Bubble[] oldArr = instance.bubbles, newArr;
System.Collections.Generic.List<Data.Bubble> arr = new System.Collections.Generic.List<Data.Bubble>();
{    int fieldn = reader.FieldNumber;    do {        SubItemToken token = ProtoReader.StartSubItem(reader);        arr.Add(Read((Data.Bubble)null, reader));        ProtoReader.EndSubItem(token, reader);    }    while (reader.TryReadFieldHeader(fieldn));}
// Same append rule as the int arrays: a Level that already held two bubbles and reads three more
// ends up with five, with the old ones first.
int oldLen = oldArr == null ? 0 : oldArr.Length;
newArr = new Data.Bubble[oldLen + arr.Count];
if(oldLen != 0) oldArr.CopyTo(newArr, 0);
arr.CopyTo(newArr, oldLen);
if(newArr != null) instance.bubbles = newArr;
}
continue;
case 3:
if(instance == null){instance = new Data.Level();ProtoReader.NoteObject(instance, reader);}
{
Data.Conveyor[] oldArr = instance.conveyors, newArr;
System.Collections.Generic.List<Data.Conveyor> arr = new System.Collections.Generic.List<Data.Conveyor>();
{    int fieldn = reader.FieldNumber;    do {        SubItemToken token = ProtoReader.StartSubItem(reader);        arr.Add(Read((Data.Conveyor)null, reader));        ProtoReader.EndSubItem(token, reader);    }    while (reader.TryReadFieldHeader(fieldn));}
int oldLen = oldArr == null ? 0 : oldArr.Length;
newArr = new Data.Conveyor[oldLen + arr.Count];
if(oldLen != 0) oldArr.CopyTo(newArr, 0);
arr.CopyTo(newArr, oldLen);
if(newArr != null) instance.conveyors = newArr;
}
continue;
case 4:
if(instance == null){instance = new Data.Level();ProtoReader.NoteObject(instance, reader);}
{
SubItemToken tok = ProtoReader.StartSubItem(reader);
// Passing the existing clearCondition makes a repeated or split field 4 merge into the same object
// instead of replacing it. When the member is null, the reader creates one.
Data.ClearCondition value = Read(instance.clearCondition, reader);
ProtoReader.EndSubItem(tok, reader);
if( value != null) {
instance.clearCondition = value;
}
}
continue;
case 5:
if(instance == null){instance = new Data.Level();ProtoReader.NoteObject(instance, reader);}
{
SubItemToken tok = ProtoReader.StartSubItem(reader);
// Merging into an existing BoardCondition concatenates its arrays. A field 5 split into two parts
// therefore combines the colors from both.
Data.BoardCondition value = Read(instance.boardCondition, reader);
ProtoReader.EndSubItem(tok, reader);
if( value != null) {
instance.boardCondition = value;
}
}
continue;
case 100:
if(instance == null){instance = new Data.Level();ProtoReader.NoteObject(instance, reader);}
str = reader.ReadString();
if(str != null) instance.key = str;
continue;
default:
if(instance == null){instance = new Data.Level();ProtoReader.NoteObject(instance, reader);}reader.SkipField();
break; }
}
if(instance == null){instance = new Data.Level();ProtoReader.NoteObject(instance, reader);}
return instance;
	}
	/// <summary>
	/// Options carries only its key string, at field 100.
	/// </summary>
	private static void Write(Data.Options instance, ProtoWriter writer){
object obj;
if( instance.GetType() != typeof(Data.Options) ) { ThrowUnexpectedSubtype(typeof(Data.Options), instance.GetType()); }
obj = instance.key;
if( obj != null ){
ProtoWriter.WriteFieldHeader(100, WireType.String, writer);
ProtoWriter.WriteString((string) obj, writer);}
	}
	/// <summary>
	/// Every field except 100 is skipped.
	/// </summary>
	private static Data.Options Read(Data.Options instance, ProtoReader reader){
int field;
string str;
while ((field = reader.ReadFieldHeader()) > 0) {
switch(field) {
case 100:
if(instance == null){instance = new Data.Options();ProtoReader.NoteObject(instance, reader);}
str = reader.ReadString();
if(str != null) instance.key = str;
continue;
default:
if(instance == null){instance = new Data.Options();ProtoReader.NoteObject(instance, reader);}reader.SkipField();
break; }
}
if(instance == null){instance = new Data.Options();ProtoReader.NoteObject(instance, reader);}
return instance;
	}
	/// <summary>
	/// Writes the package's two strings, its two ints, the isLive flag and its levels. The levels
	/// go out as field 50 sub-items, each a whole Level with its bubbles, conveyors and conditions
	/// written recursively.
	/// </summary>
	private static void Write(Data.Package instance, ProtoWriter writer){
object obj;
int num;
bool boo;
if( instance.GetType() != typeof(Data.Package) ) { ThrowUnexpectedSubtype(typeof(Data.Package), instance.GetType()); }
obj = instance.fileName;
if( obj != null ){
ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
ProtoWriter.WriteString((string) obj, writer);}
obj = instance.name;
if( obj != null ){
ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
ProtoWriter.WriteString((string) obj, writer);}
num = instance.unLockStarCount;
if( num != 0 ){
ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
ProtoWriter.WriteInt32(num, writer);}
num = instance.rewardCoin;
if( num != 0 ){
ProtoWriter.WriteFieldHeader(4, WireType.Variant, writer);
ProtoWriter.WriteInt32(num, writer);}
boo = instance.isLive;
if( boo ){
ProtoWriter.WriteFieldHeader(5, WireType.Variant, writer);
ProtoWriter.WriteBoolean(boo, writer);}
Data.Level[] levels = instance.levels;
if( levels != null ) { int i; for( i = 0 ; i < levels.Length ; ++i){
Data.Level item = levels[i];
if( item != null ){
// Field 50 with the length-delimited wire type gives the tag 50 × 8 + 2 = 402, which needs two
// varint bytes; field 100 gives 802, also two bytes.
ProtoWriter.WriteFieldHeader(50, WireType.String, writer);
SubItemToken tok = ProtoWriter.StartSubItem(item, writer);
Write(item, writer);
ProtoWriter.EndSubItem(tok, writer);}
} }
obj = instance.key;
if( obj != null ){
ProtoWriter.WriteFieldHeader(100, WireType.String, writer);
ProtoWriter.WriteString((string) obj, writer);}
	}
	/// <summary>
	/// Levels at field 50 accumulate across occurrences like the other arrays. Each Level is read
	/// starting from null, so no nested object is shared between two levels.
	/// </summary>
	private static Data.Package Read(Data.Package instance, ProtoReader reader){
int field;
string str;
while ((field = reader.ReadFieldHeader()) > 0) {
switch(field) {
case 1:
if(instance == null){instance = new Data.Package();ProtoReader.NoteObject(instance, reader);}
str = reader.ReadString();
if(str != null) instance.fileName = str;
continue;
case 2:
if(instance == null){instance = new Data.Package();ProtoReader.NoteObject(instance, reader);}
str = reader.ReadString();
if(str != null) instance.name = str;
continue;
case 3:
if(instance == null){instance = new Data.Package();ProtoReader.NoteObject(instance, reader);}
instance.unLockStarCount = reader.ReadInt32();
continue;
case 4:
if(instance == null){instance = new Data.Package();ProtoReader.NoteObject(instance, reader);}
instance.rewardCoin = reader.ReadInt32();
continue;
case 5:
if(instance == null){instance = new Data.Package();ProtoReader.NoteObject(instance, reader);}
instance.isLive = reader.ReadBoolean();
continue;
case 50:
if(instance == null){instance = new Data.Package();ProtoReader.NoteObject(instance, reader);}
{
// A run of consecutive field-50 entries is gathered into one list before the array grows once.
Data.Level[] oldArr = instance.levels, newArr;
System.Collections.Generic.List<Data.Level> arr = new System.Collections.Generic.List<Data.Level>();
{    int fieldn = reader.FieldNumber;    do {        SubItemToken token = ProtoReader.StartSubItem(reader);        arr.Add(Read((Data.Level)null, reader));        ProtoReader.EndSubItem(token, reader);    }    while (reader.TryReadFieldHeader(fieldn));}
int oldLen = oldArr == null ? 0 : oldArr.Length;
newArr = new Data.Level[oldLen + arr.Count];
if(oldLen != 0) oldArr.CopyTo(newArr, 0);
arr.CopyTo(newArr, oldLen);
if(newArr != null) instance.levels = newArr;
}
continue;
case 100:
if(instance == null){instance = new Data.Package();ProtoReader.NoteObject(instance, reader);}
str = reader.ReadString();
if(str != null) instance.key = str;
continue;
default:
if(instance == null){instance = new Data.Package();ProtoReader.NoteObject(instance, reader);}reader.SkipField();
break; }
}
if(instance == null){instance = new Data.Package();ProtoReader.NoteObject(instance, reader);}
return instance;
	}
	/// <summary>
	/// Root is the top of the tree. Its three single sub-objects use fields 1 to 3 and its three
	/// arrays use 10, 20 and 30, with each array element framed as its own sub-item and null
	/// elements left out.
	/// </summary>
	private static void Write(Data.Root instance, ProtoWriter writer){
object obj;
if( instance.GetType() != typeof(Data.Root) ) { ThrowUnexpectedSubtype(typeof(Data.Root), instance.GetType()); }
obj = instance.options;
if( obj != null ){
ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
SubItemToken tok = ProtoWriter.StartSubItem(obj, writer);
Write((Data.Options)obj, writer);
ProtoWriter.EndSubItem(tok, writer);}
obj = instance.tutorialdata;
if( obj != null ){
ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
SubItemToken tok = ProtoWriter.StartSubItem(obj, writer);
Write((Data.TutorialData)obj, writer);
ProtoWriter.EndSubItem(tok, writer);}
obj = instance.userdata;
if( obj != null ){
ProtoWriter.WriteFieldHeader(3, WireType.String, writer);
SubItemToken tok = ProtoWriter.StartSubItem(obj, writer);
Write((Data.UserData)obj, writer);
ProtoWriter.EndSubItem(tok, writer);}
Data.Package[] packages = instance.packages;
// Packages are written in array order, and the reader appends them in the same order, so indices
// survive a round trip when no element is null.
if( packages != null ) { int i; for( i = 0 ; i < packages.Length ; ++i){
Data.Package item = packages[i];
if( item != null ){
ProtoWriter.WriteFieldHeader(10, WireType.String, writer);
SubItemToken tok = ProtoWriter.StartSubItem(item, writer);
Write(item, writer);
ProtoWriter.EndSubItem(tok, writer);}
} }
Data.Achievement[] achievements = instance.achievements;
if( achievements != null ) { int i; for( i = 0 ; i < achievements.Length ; ++i){
Data.Achievement item = achievements[i];
if( item != null ){
ProtoWriter.WriteFieldHeader(20, WireType.String, writer);
SubItemToken tok = ProtoWriter.StartSubItem(item, writer);
Write(item, writer);
ProtoWriter.EndSubItem(tok, writer);}
} }
Data.TutorialLevel[] tutorialLevels = instance.tutorialLevels;
if( tutorialLevels != null ) { int i; for( i = 0 ; i < tutorialLevels.Length ; ++i){
Data.TutorialLevel item = tutorialLevels[i];
if( item != null ){
ProtoWriter.WriteFieldHeader(30, WireType.String, writer);
SubItemToken tok = ProtoWriter.StartSubItem(item, writer);
Write(item, writer);
ProtoWriter.EndSubItem(tok, writer);}
} }
	}
	/// <summary>
	/// Deserialize with key 8 arrives here. From this method the whole tree of Packages, Levels,
	/// Bubbles and the rest is built by nested calls, each one confined by StartSubItem to the
	/// bytes of its own sub-item.
	/// </summary>
	private static Data.Root Read(Data.Root instance, ProtoReader reader){
int field;
while ((field = reader.ReadFieldHeader()) > 0) {
switch(field) {
case 1:
if(instance == null){instance = new Data.Root();ProtoReader.NoteObject(instance, reader);}
{
SubItemToken tok = ProtoReader.StartSubItem(reader);
// The existing options are passed in, so a second field-1 entry merges into them instead of
// replacing them.
Data.Options value = Read(instance.options, reader);
ProtoReader.EndSubItem(tok, reader);
if( value != null) {
instance.options = value;
}
}
continue;
case 2:
if(instance == null){instance = new Data.Root();ProtoReader.NoteObject(instance, reader);}
{
SubItemToken tok = ProtoReader.StartSubItem(reader);
Data.TutorialData value = Read(instance.tutorialdata, reader);
ProtoReader.EndSubItem(tok, reader);
if( value != null) {
instance.tutorialdata = value;
}
}
continue;
case 3:
if(instance == null){instance = new Data.Root();ProtoReader.NoteObject(instance, reader);}
{
SubItemToken tok = ProtoReader.StartSubItem(reader);
Data.UserData value = Read(instance.userdata, reader);
ProtoReader.EndSubItem(tok, reader);
if( value != null) {
instance.userdata = value;
}
}
continue;
case 10:
if(instance == null){instance = new Data.Root();ProtoReader.NoteObject(instance, reader);}
{
// New packages go after any already present: when Deserialize is given an existing Root, the
// loaded packages follow the old ones instead of replacing them.
Data.Package[] oldArr = instance.packages, newArr;
System.Collections.Generic.List<Data.Package> arr = new System.Collections.Generic.List<Data.Package>();
{    int fieldn = reader.FieldNumber;    do {        SubItemToken token = ProtoReader.StartSubItem(reader);        arr.Add(Read((Data.Package)null, reader));        ProtoReader.EndSubItem(token, reader);    }    while (reader.TryReadFieldHeader(fieldn));}
int oldLen = oldArr == null ? 0 : oldArr.Length;
newArr = new Data.Package[oldLen + arr.Count];
if(oldLen != 0) oldArr.CopyTo(newArr, 0);
arr.CopyTo(newArr, oldLen);
if(newArr != null) instance.packages = newArr;
}
continue;
case 20:
if(instance == null){instance = new Data.Root();ProtoReader.NoteObject(instance, reader);}
{
// Achievements at field 20 follow the same append rule, and each is read from null.
Data.Achievement[] oldArr = instance.achievements, newArr;
System.Collections.Generic.List<Data.Achievement> arr = new System.Collections.Generic.List<Data.Achievement>();
{    int fieldn = reader.FieldNumber;    do {        SubItemToken token = ProtoReader.StartSubItem(reader);        arr.Add(Read((Data.Achievement)null, reader));        ProtoReader.EndSubItem(token, reader);    }    while (reader.TryReadFieldHeader(fieldn));}
int oldLen = oldArr == null ? 0 : oldArr.Length;
newArr = new Data.Achievement[oldLen + arr.Count];
if(oldLen != 0) oldArr.CopyTo(newArr, 0);
arr.CopyTo(newArr, oldLen);
if(newArr != null) instance.achievements = newArr;
}
continue;
case 30:
if(instance == null){instance = new Data.Root();ProtoReader.NoteObject(instance, reader);}
{
// TutorialLevels at field 30 likewise, each through its own sub-item.
Data.TutorialLevel[] oldArr = instance.tutorialLevels, newArr;
System.Collections.Generic.List<Data.TutorialLevel> arr = new System.Collections.Generic.List<Data.TutorialLevel>();
{    int fieldn = reader.FieldNumber;    do {        SubItemToken token = ProtoReader.StartSubItem(reader);        arr.Add(Read((Data.TutorialLevel)null, reader));        ProtoReader.EndSubItem(token, reader);    }    while (reader.TryReadFieldHeader(fieldn));}
int oldLen = oldArr == null ? 0 : oldArr.Length;
newArr = new Data.TutorialLevel[oldLen + arr.Count];
if(oldLen != 0) oldArr.CopyTo(newArr, 0);
arr.CopyTo(newArr, oldLen);
if(newArr != null) instance.tutorialLevels = newArr;
}
continue;
default:
if(instance == null){instance = new Data.Root();ProtoReader.NoteObject(instance, reader);}reader.SkipField();
break; }
}
if(instance == null){instance = new Data.Root();ProtoReader.NoteObject(instance, reader);}
return instance;
	}
	/// <summary>
	/// TutorialData carries only its key string, at field 100.
	/// </summary>
	private static void Write(Data.TutorialData instance, ProtoWriter writer){
object obj;
if( instance.GetType() != typeof(Data.TutorialData) ) { ThrowUnexpectedSubtype(typeof(Data.TutorialData), instance.GetType()); }
obj = instance.key;
if( obj != null ){
ProtoWriter.WriteFieldHeader(100, WireType.String, writer);
ProtoWriter.WriteString((string) obj, writer);}
	}
	/// <summary>
	/// Any other field number is skipped, and an empty sub-item still yields a TutorialData.
	/// </summary>
	private static Data.TutorialData Read(Data.TutorialData instance, ProtoReader reader){
int field;
string str;
while ((field = reader.ReadFieldHeader()) > 0) {
switch(field) {
case 100:
if(instance == null){instance = new Data.TutorialData();ProtoReader.NoteObject(instance, reader);}
str = reader.ReadString();
if(str != null) instance.key = str;
continue;
default:
if(instance == null){instance = new Data.TutorialData();ProtoReader.NoteObject(instance, reader);}reader.SkipField();
break; }
}
if(instance == null){instance = new Data.TutorialData();ProtoReader.NoteObject(instance, reader);}
return instance;
	}
	/// <summary>
	/// Like Level, but with two Bubble arrays: shooters at field 2 and bubbles at 3. Both use
	/// Bubble's Write, so the field number is the only thing that tells them apart on the wire.
	/// </summary>
	private static void Write(Data.TutorialLevel instance, ProtoWriter writer){
object obj;
int num;
if( instance.GetType() != typeof(Data.TutorialLevel) ) { ThrowUnexpectedSubtype(typeof(Data.TutorialLevel), instance.GetType()); }
num = instance.num;
if( num != 0 ){
ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
ProtoWriter.WriteInt32(num, writer);}
Data.Bubble[] shooters = instance.shooters;
// One token serves both arrays, because each sub-item is closed before the next one opens.
SubItemToken tok;
if( shooters != null ) { int i; for( i = 0 ; i < shooters.Length ; ++i){
Data.Bubble item = shooters[i];
if( item != null ){
ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
tok = ProtoWriter.StartSubItem(item, writer);
Write(item, writer);
ProtoWriter.EndSubItem(tok, writer);}
} }
Data.Bubble[] bubbles = instance.bubbles;
if( bubbles != null ) { int i; for( i = 0 ; i < bubbles.Length ; ++i){
Data.Bubble item = bubbles[i];
if( item != null ){
ProtoWriter.WriteFieldHeader(3, WireType.String, writer);
tok = ProtoWriter.StartSubItem(item, writer);
Write(item, writer);
ProtoWriter.EndSubItem(tok, writer);}
} }
obj = instance.key;
if( obj != null ){
ProtoWriter.WriteFieldHeader(100, WireType.String, writer);
ProtoWriter.WriteString((string) obj, writer);}
	}
	/// <summary>
	/// Fields 2 and 3 both decode to Bubble, and the case alone decides which array receives the
	/// elements.
	/// </summary>
	private static Data.TutorialLevel Read(Data.TutorialLevel instance, ProtoReader reader){
int field;
string str;
while ((field = reader.ReadFieldHeader()) > 0) {
switch(field) {
case 1:
if(instance == null){instance = new Data.TutorialLevel();ProtoReader.NoteObject(instance, reader);}
instance.num = reader.ReadInt32();
continue;
case 2:
if(instance == null){instance = new Data.TutorialLevel();ProtoReader.NoteObject(instance, reader);}
{
Data.Bubble[] oldArr = instance.shooters, newArr;
System.Collections.Generic.List<Data.Bubble> arr = new System.Collections.Generic.List<Data.Bubble>();
{    int fieldn = reader.FieldNumber;    do {        SubItemToken token = ProtoReader.StartSubItem(reader);        arr.Add(Read((Data.Bubble)null, reader));        ProtoReader.EndSubItem(token, reader);    }    while (reader.TryReadFieldHeader(fieldn));}
int oldLen = oldArr == null ? 0 : oldArr.Length;
newArr = new Data.Bubble[oldLen + arr.Count];
if(oldLen != 0) oldArr.CopyTo(newArr, 0);
arr.CopyTo(newArr, oldLen);
// Appends to existing shooters in the same way as bubbles below.
if(newArr != null) instance.shooters = newArr;
}
continue;
case 3:
if(instance == null){instance = new Data.TutorialLevel();ProtoReader.NoteObject(instance, reader);}
{
Data.Bubble[] oldArr = instance.bubbles, newArr;
System.Collections.Generic.List<Data.Bubble> arr = new System.Collections.Generic.List<Data.Bubble>();
{    int fieldn = reader.FieldNumber;    do {        SubItemToken token = ProtoReader.StartSubItem(reader);        arr.Add(Read((Data.Bubble)null, reader));        ProtoReader.EndSubItem(token, reader);    }    while (reader.TryReadFieldHeader(fieldn));}
int oldLen = oldArr == null ? 0 : oldArr.Length;
newArr = new Data.Bubble[oldLen + arr.Count];
if(oldLen != 0) oldArr.CopyTo(newArr, 0);
arr.CopyTo(newArr, oldLen);
if(newArr != null) instance.bubbles = newArr;
}
continue;
case 100:
if(instance == null){instance = new Data.TutorialLevel();ProtoReader.NoteObject(instance, reader);}
str = reader.ReadString();
if(str != null) instance.key = str;
continue;
default:
if(instance == null){instance = new Data.TutorialLevel();ProtoReader.NoteObject(instance, reader);}reader.SkipField();
break; }
}
if(instance == null){instance = new Data.TutorialLevel();ProtoReader.NoteObject(instance, reader);}
return instance;
	}
	/// <summary>
	/// UserData carries only its key string, at field 100.
	/// </summary>
	private static void Write(Data.UserData instance, ProtoWriter writer){
object obj;
if( instance.GetType() != typeof(Data.UserData) ) { ThrowUnexpectedSubtype(typeof(Data.UserData), instance.GetType()); }
obj = instance.key;
if( obj != null ){
ProtoWriter.WriteFieldHeader(100, WireType.String, writer);
ProtoWriter.WriteString((string) obj, writer);}
	}
	/// <summary>
	/// Reads key from field 100 and skips the rest; like every other reader it returns an object
	/// even for an empty message.
	/// </summary>
	private static Data.UserData Read(Data.UserData instance, ProtoReader reader){
int field;
string str;
while ((field = reader.ReadFieldHeader()) > 0) {
switch(field) {
case 100:
if(instance == null){instance = new Data.UserData();ProtoReader.NoteObject(instance, reader);}
str = reader.ReadString();
if(str != null) instance.key = str;
continue;
default:
if(instance == null){instance = new Data.UserData();ProtoReader.NoteObject(instance, reader);}reader.SkipField();
break; }
}
if(instance == null){instance = new Data.UserData();ProtoReader.NoteObject(instance, reader);}
return instance;
	}
	/// <summary>
	/// Receives a key produced by GetKeyImpl and casts value to that key's type. A key with no
	/// case, such as -1, matches nothing in the switch and nothing is written.
	/// </summary>
	protected override void Serialize(int key, object value, ProtoWriter writer){
switch (key) {
// The cast fails if value is not the key's type, so the key and the object must come from the same
// GetKeyImpl lookup.
case 0: Write((Data.Achievement)value, writer); return;
case 1: Write((Data.BoardCondition)value, writer); return;
case 2: Write((Data.Bubble)value, writer); return;
case 3: Write((Data.ClearCondition)value, writer); return;
case 4: Write((Data.Conveyor)value, writer); return;
case 5: Write((Data.Level)value, writer); return;
case 6: Write((Data.Options)value, writer); return;
case 7: Write((Data.Package)value, writer); return;
case 8: Write((Data.Root)value, writer); return;
case 9: Write((Data.TutorialData)value, writer); return;
case 10: Write((Data.TutorialLevel)value, writer); return;
case 11: Write((Data.UserData)value, writer); return;
}
}
	/// <summary>
	/// value is the existing object to merge into, or null to create a new one. For keys 0 to 11
	/// the typed Read always returns an object; any other key returns null.
	/// </summary>
	protected override object Deserialize(int key, object value, ProtoReader reader){
switch (key) {
case 0: return Read((Data.Achievement)value, reader);
case 1: return Read((Data.BoardCondition)value, reader);
case 2: return Read((Data.Bubble)value, reader);
case 3: return Read((Data.ClearCondition)value, reader);
case 4: return Read((Data.Conveyor)value, reader);
case 5: return Read((Data.Level)value, reader);
case 6: return Read((Data.Options)value, reader);
case 7: return Read((Data.Package)value, reader);
case 8: return Read((Data.Root)value, reader);
case 9: return Read((Data.TutorialData)value, reader);
case 10: return Read((Data.TutorialLevel)value, reader);
case 11: return Read((Data.UserData)value, reader);
// Reached for keys outside 0 to 11, including -1 from a type that is not in knownTypes.
default: return null;
}
}
}
