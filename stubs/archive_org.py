#!/usr/bin/env python3
"""Stand-in for archive.org, which this machine can't reach: serves exactly the pages and files
that the program reads, from a data folder laid out as DATA_FOLDER/COLLECTION/ITEM/FILE.

    python3 stubs/archive_org.py [DATA_FOLDER] [PORT]

Bound to 127.0.0.1; the program reaches it through http_proxy=http://127.0.0.1:PORT, so request
lines carry the whole http://archive.org/... URL.
"""
import html
import os
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, quote, unquote, urlsplit

DATA = sys.argv[1] if len(sys.argv) > 1 else os.path.join(os.path.dirname(os.path.abspath(__file__)), "archive_org")
PORT = int(sys.argv[2]) if len(sys.argv) > 2 else 8080
ISSUES_PER_PAGE = 75


def item_folder(item):
    for collection in sorted(os.listdir(DATA)):
        folder = os.path.join(DATA, collection, item)
        if os.path.isdir(folder):
            return folder
    return None


def link(href, text):
    return f'<a href="{href}">{html.escape(text)}</a>'


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        parts = [unquote(p) for p in url.path.split("/")]
        folder = item_folder(parts[2]) if len(parts) in (3, 4) else None
        if url.path == "/search.php":
            self.search(parse_qs(url.query))
        elif len(parts) == 3 and parts[1] == "details" and folder:
            divs = "".join(f'<div class="summary-rite">{link(f"/download/{quote(parts[2])}/{quote(f)}", f)}</div>\n'
                           for f in sorted(os.listdir(folder)))
            self.send("text/html", f"<html><body><div>\n{divs}</div></body></html>")
        elif len(parts) == 4 and parts[1] == "download" and folder:
            self.download(folder, parts[2], parts[3])
        else:
            self.send_error(404)

    def search(self, query):
        collection = query.get("query", [""])[0].split(":", 1)[-1]
        page = int(query.get("page", ["1"])[0])
        folder = os.path.join(DATA, collection)
        items = sorted(os.listdir(folder)) if collection and os.path.isdir(folder) else []
        divs = "".join(f'<div class="C234">\n<div><a href="/details/{quote(i)}" title="{html.escape(i)}">{html.escape(i)}</a></div></div>\n'
                       for i in items[(page - 1) * ISSUES_PER_PAGE:page * ISSUES_PER_PAGE])
        self.send("text/html", f"<html><body><div>\n{divs}</div></body></html>")

    def download(self, folder, item, name):
        files = sorted(os.listdir(folder))
        if name == "":
            links = "\n".join(link(quote(f), f) for f in files)
            self.send("text/html", f'<html><body><pre>\n<a href="../">../</a>\n{links}\n</pre></body></html>')
        elif name == f"{item}_vbr.m3u" and name not in files:
            self.send("audio/x-mpegurl", "".join(f"http://archive.org/download/{quote(item)}/{quote(f)}\n"
                                                 for f in files if f.endswith(".mp3")))
        elif name in files and os.path.isfile(os.path.join(folder, name)):
            with open(os.path.join(folder, name), "rb") as f:
                self.send("application/octet-stream", f.read())
        else:
            self.send_error(404)

    def send(self, content_type, body):
        data = body.encode("utf-8") if isinstance(body, str) else body
        self.send_response(200)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


if __name__ == "__main__":
    server = ThreadingHTTPServer(("127.0.0.1", PORT), Handler)
    print(f"Serving {DATA} on http://127.0.0.1:{PORT}", flush=True)
    server.serve_forever()
