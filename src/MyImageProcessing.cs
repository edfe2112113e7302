/*
 * Image hooks: read a grade from image bytes, and return the processed image bytes.
 */
namespace SOLDETRO;
public interface MyImageProcessing
{
    string OCRNote(byte[] img);
    byte[] ImageTraitee(byte []bt);
    
}
