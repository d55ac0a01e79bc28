#!/usr/bin/env python3
"""Stand-in for the update server that FormContainer names: serves the version manifest
{"version": ..., "notes": ...} as JSON at /version.json on this machine.

Usage: python3 stubs/UpdateServer/update_server.py [--port 8765] [--version 1.1.0] [--notes TEXT]
Point the settings window at it with AETHER_UPDATE_URL=http://localhost:8765/version.json
"""
import argparse
import json
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer


def main():
    parser = argparse.ArgumentParser()
    parser.add_argument("--port", type=int, default=8765)
    parser.add_argument("--version", default="1.1.0")
    parser.add_argument("--notes", default="")
    args = parser.parse_args()
    body = json.dumps({"version": args.version, "notes": args.notes}, ensure_ascii=False).encode("utf-8")

    class Handler(BaseHTTPRequestHandler):
        def do_GET(self):
            if self.path.split("?")[0] != "/version.json":
                self.send_error(404)
                return
            self.send_response(200)
            self.send_header("Content-Type", "application/json; charset=utf-8")
            self.send_header("Content-Length", str(len(body)))
            self.end_headers()
            self.wfile.write(body)

    ThreadingHTTPServer(("localhost", args.port), Handler).serve_forever()


if __name__ == "__main__":
    main()
