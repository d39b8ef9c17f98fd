/*
 * Holds localised strings as a list of nodes, each an id with one text per language.
 */
using System.Collections.Generic;

public class XMLLocalizedStringContainer {

	public List<XMLLocalizedStringNode> xmlLocalizedStringNodes = new List<XMLLocalizedStringNode>();
}

public class XMLLocalizedStringNode {

	public string id, en, de, fr, es, pt, it, ru;
}
